/*
 * Builds, in code, one list row for an order item and returns it as a ViewCell. The row holds a
 * product image, the product name and barcode, and the quantity. It also carries a destructive
 * context action that runs a delete command. The image, labels and the action's parameter bind to
 * the row's own binding context. The command instead comes from the binding context of the element
 * named PageBody. Colours and font sizes are read from the application's resource dictionary when
 * the cell is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.Common;
using OrderCentral.Xamarin.Tools;

namespace OrderCentral.Xamarin.Views
{
    public partial class ItemListContentView : ContentView
    {
        /// <summary>
        /// Each call creates a new, independent set of controls. Nothing is shared between calls
        /// except the application resources and the PageBody lookup.
        /// </summary>
        private object CreateOrderItemCell()
        {
                var viewCell = new ViewCell();

                // The translation markup extension is evaluated by hand with no service provider,
                // so the text is resolved once, when the cell is created.
                var deleteAction = new MenuItem { Text = (string)new TranslateExtension { Text = "Delete" }.ProvideValue(null), IsDestructive = true };
                // The command is taken from PageBody's BindingContext, not from the row item, so
                // the page's view model handles deletion for every row.
                deleteAction.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteItemCommand", source: this.FindByName<Element>("PageBody")));
                // Binding path "." passes the row's item object itself as the command parameter,
                // which tells the command which item to remove.
                deleteAction.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                viewCell.ContextActions.Add(deleteAction);
         
         
                var stackLayoutHorizontalContents = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };         

                var gridMain = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                
                // Star rows share height 2:35:35:2 out of 74. For a 74-unit row that gives 2, 35,
                // 35 and 2, so the two thin rows act as top and bottom padding.
                gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength( 2, GridUnitType.Star) });
                gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength( 35, GridUnitType.Star) });
                gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength( 35, GridUnitType.Star) });
                gridMain.RowDefinitions.Add(new RowDefinition { Height = new GridLength( 2, GridUnitType.Star) });
                
                // Column 0 is a fixed 60 units for the image, and the rest splits 53:17. With 400
                // units of width, 340 remain, giving about 257 for the texts and 83 for the
                // quantity.
                gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength( 60) });
                gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength( 53, GridUnitType.Star) });
                gridMain.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength( 17, GridUnitType.Star) });
                
                // The same placeholder image is shown while the picture loads and when loading
                // fails.
                var imageProduct = new FFImageLoading.Forms.CachedImage
                {
                    LoadingPlaceholder = "MissingItem.png",
                    ErrorPlaceholder = "MissingItem.png"
                };                
                // OneTime reads ImagePath when the binding context is set, so later changes to
                // that property do not update the image.
                imageProduct.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, new Binding(path:"ImagePath", mode:BindingMode.OneTime));
                Grid.SetColumn(imageProduct, 0);
                Grid.SetRow(imageProduct, 1);
                Grid.SetRowSpan(imageProduct, 2);
                                

                // Tail truncation keeps a long name on one line, cut off with an ellipsis.
                var labelProductName = new Label 
                { 
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(labelProductName, 1);
                Grid.SetRow(labelProductName, 1);
                labelProductName.SetBinding(Label.TextProperty, new Binding("Name"));
                // A missing resource key makes the dictionary lookup throw, and a value of another
                // type fails the cast.
                labelProductName.TextColor = (Color)Application.Current.Resources["LightGray"];
                labelProductName.FontSize = (double)Application.Current.Resources["FontProductCellTitle"];
                labelProductName.VerticalOptions = LayoutOptions.Center;
                
                var labelProductBarcode = new Label();
                Grid.SetColumn(labelProductBarcode, 1);
                Grid.SetRow(labelProductBarcode, 2);
                labelProductBarcode.SetBinding(Label.TextProperty, new Binding("Barcode"));
                labelProductBarcode.TextColor = (Color)Application.Current.Resources["LightGray"];
                labelProductBarcode.FontSize = (double)Application.Current.Resources["FontProductCellTitle"];                
                labelProductBarcode.VerticalOptions = LayoutOptions.Center;                              
                
               
                // The nested grid spans both content rows of column 2. Its two equal rows leave
                // the quantity in the upper half, because row 1 stays empty.
                var gridAmountContent = new Grid();
                Grid.SetColumn(gridAmountContent, 2);
                Grid.SetRow(gridAmountContent, 1);
                Grid.SetRowSpan(gridAmountContent, 2);
                
                gridAmountContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star) });
                
                gridAmountContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength( 1, GridUnitType.Star) });
                gridAmountContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength( 1, GridUnitType.Star) });                  
                

                var labelProductQuantity = new Label();
                Grid.SetColumn(labelProductQuantity, 0);
                Grid.SetRow(labelProductQuantity, 0);
                labelProductQuantity.SetBinding(Label.TextProperty, new Binding("StrQuantity"));
                labelProductQuantity.TextColor = (Color)Application.Current.Resources["DarkGray"];
                labelProductQuantity.FontSize = (double)Application.Current.Resources["FontPageHeaderItems"];
                labelProductQuantity.VerticalOptions = LayoutOptions.Center;                               
                                
                

                gridAmountContent.Children.Add(labelProductQuantity);
                
                
                // The grid position set earlier through Grid.SetColumn and SetRow is applied when
                // each child is added here.
                gridMain.Children.Add(imageProduct);
                gridMain.Children.Add(labelProductName);
                gridMain.Children.Add(labelProductBarcode);
                gridMain.Children.Add(gridAmountContent);
                
                stackLayoutHorizontalContents.Children.Add(gridMain); 
                                              
                
                // The stack layout, with the grid as its only child, becomes the cell's visible
                // content.
                viewCell.View = stackLayoutHorizontalContents;
                
                return viewCell;                    
        }
    }
}
