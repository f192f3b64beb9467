/*
 * Builds, in code, the list cell for scanned items: a view cell whose grid shows the item's
 * picture, name, barcode and quantity, plus a destructive context action. The action's command
 * comes from the page's binding context, while its parameter is the item bound to the cell. Colors
 * and font sizes come from the page's resources first, then from the application's.
 */
namespace OrderCentral.Xamarin.Views
{
  using FFImageLoading.Forms;
  using OrderCentral.Xamarin.Tools;
  using global::Xamarin.Forms;
  using global::Xamarin.Forms.Xaml;

  public partial class BarcodeScannerPage : ContentPage
  {
    private DataTemplate CreateScannedItemTemplate()
    {
      // The factory runs once per cell that is created, so each cell gets its own controls and
      // menu item.
      return new DataTemplate(CreateScannedItemCell);
    }

    private ViewCell CreateScannedItemCell()
    {
      var cell = new ViewCell();

      var deleteItem = new MenuItem
      {
        IsDestructive = true,
        Text = (string)((IMarkupExtension)new TranslateExtension { Text = "Delete" }).ProvideValue(null)
      };
      // The binding source is the page, so the path reaches the page's binding context rather than
      // the scanned item that is bound to the cell.
      deleteItem.SetBinding(MenuItem.CommandProperty, new Binding("BindingContext.DeleteItemCommand", source: this));
      // Binding "." passes the cell's whole item to the delete command.
      deleteItem.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
      cell.ContextActions.Add(deleteItem);

      var stack = new StackLayout
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };

      var grid = new Grid
      {
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand
      };
      // The star weights are 2:35:35:2 out of 74, so the thin top and bottom spacer rows frame two
      // middle rows of about 47% of the height each.
      grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
      grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Star) });
      grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35, GridUnitType.Star) });
      grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
      // The image column is fixed at 60 units, and the rest is split 53:17; for example, 280
      // remaining units become about 212 and 68.
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(53, GridUnitType.Star) });
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(17, GridUnitType.Star) });

      var image = new CachedImage
      {
        LoadingPlaceholder = "MissingItem.png",
        ErrorPlaceholder = "MissingItem.png"
      };
      // With a one-time binding, the image path is read only when the binding context is set. The
      // same placeholder shows both while loading and on failure.
      image.SetBinding(CachedImage.SourceProperty, "ImagePath", BindingMode.OneTime);
      Grid.SetColumn(image, 0);
      Grid.SetRow(image, 1);
      Grid.SetRowSpan(image, 2);
      grid.Children.Add(image);

      // The casts need the resources to hold a Color and a double, or they throw.
      var nameLabel = new Label
      {
        LineBreakMode = LineBreakMode.TailTruncation,
        TextColor = (Color)FindResource("LightGray"),
        FontSize = (double)FindResource("FontProductCellTitle"),
        VerticalOptions = LayoutOptions.Center
      };
      Grid.SetColumn(nameLabel, 1);
      Grid.SetRow(nameLabel, 1);
      nameLabel.SetBinding(Label.TextProperty, "Name");
      grid.Children.Add(nameLabel);

      var barcodeLabel = new Label
      {
        TextColor = (Color)FindResource("LightGray"),
        FontSize = (double)FindResource("FontProductCellTitle"),
        VerticalOptions = LayoutOptions.Center
      };
      Grid.SetColumn(barcodeLabel, 1);
      Grid.SetRow(barcodeLabel, 2);
      barcodeLabel.SetBinding(Label.TextProperty, "Barcode");
      grid.Children.Add(barcodeLabel);

      var quantityLabel = new Label
      {
        IsEnabled = false,
        TextColor = (Color)FindResource("LightGray"),
        FontSize = (double)FindResource("FontProductCellPrice"),
        VerticalOptions = LayoutOptions.Center
      };
      Grid.SetColumn(quantityLabel, 2);
      Grid.SetRow(quantityLabel, 1);
      quantityLabel.SetBinding(Label.TextProperty, "StrQuantity");
      grid.Children.Add(quantityLabel);

      stack.Children.Add(grid);
      cell.View = stack;
      return cell;
    }

    /// <summary>
    /// The page's own dictionary wins over the application's; if the key is in neither, the
    /// application indexer is still used.
    /// </summary>
    private object FindResource(string key)
    {
      if (Resources != null && Resources.TryGetValue(key, out var value))
        return value;
      return Application.Current.Resources[key];
    }
  }
}
