/*
 * Backs the order send confirmation page, whose layout comes from its XAML. The nested template
 * builds, on each call, a fresh ViewCell for one order line. The cell is a grid with a colour
 * strip, two text rows and a quantity. Its bindings resolve against the cell's BindingContext, and
 * fonts and colours come from application-level resources.
 */
using OrderCentral.Xamarin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    public partial class OrderSendConfirmationPage : ContentPage
    {
        internal sealed class OrderLineTemplate
        {
            internal object LoadDataTemplate()
            {
                // Three columns (strip, text, quantity) and two equal rows, one per line of
                // product text.
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
                // The only star column, so it takes all width left after the fixed ones: a
                // 360-wide row leaves 360 - 10 - 60 = 290.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var iconBox = new BoxView();
                iconBox.SetBinding(VisualElement.BackgroundColorProperty, "IconColor");
                // Binding both properties to the same value paints the whole box in the item's
                // colour.
                iconBox.SetBinding(BoxView.ColorProperty, "IconColor");
                Grid.SetColumn(iconBox, 0);
                Grid.SetRow(iconBox, 0);
                Grid.SetRowSpan(iconBox, 2);
                grid.Children.Add(iconBox);

                var firstRowLabel = new Label();
                firstRowLabel.SetBinding(Label.TextProperty, "FirstRow");
                Grid.SetColumn(firstRowLabel, 1);
                Grid.SetRow(firstRowLabel, 0);
                firstRowLabel.FontSize = FindResource<double>("FontProductCardSubtitle");
                firstRowLabel.TextColor = FindResource<Color>("DarkGray");
                firstRowLabel.Margin = new Thickness(5, 5, 0, 0);
                grid.Children.Add(firstRowLabel);

                var secondRowLabel = new Label();
                secondRowLabel.SetBinding(Label.TextProperty, "SecondRow");
                Grid.SetColumn(secondRowLabel, 1);
                Grid.SetRow(secondRowLabel, 1);
                secondRowLabel.FontSize = FindResource<double>("FontProductCardBarcode");
                secondRowLabel.TextColor = FindResource<Color>("LightGray");
                secondRowLabel.Margin = new Thickness(5, 5, 0, 0);
                grid.Children.Add(secondRowLabel);

                var quantityLabel = new Label();
                quantityLabel.SetBinding(Label.TextProperty, "Quantity");
                Grid.SetColumn(quantityLabel, 2);
                quantityLabel.VerticalOptions = LayoutOptions.Center;
                quantityLabel.HorizontalOptions = LayoutOptions.Center;
                // Placed in the top row only, so it is centred within that half, not across the
                // full cell height.
                Grid.SetRow(quantityLabel, 0);
                quantityLabel.FontSize = FindResource<double>("FontProductCardBarcode");
                quantityLabel.TextColor = FindResource<Color>("LightGray");
                grid.Children.Add(quantityLabel);

                return new ViewCell { View = grid };
            }

            private static T FindResource<T>(string key)
            {
                // Reads only the application dictionary; a missing key throws, and a wrongly typed
                // value fails the cast.
                return (T)Application.Current.Resources[key];
            }
        }
    }
}
