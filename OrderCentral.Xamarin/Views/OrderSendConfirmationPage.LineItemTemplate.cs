/*
 * Defines the row template for the order confirmation list. Xamarin calls the factory once per
 * created cell, so each row gets its own grid and label; colour and size are read from app
 * resources at that moment.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.Services;
using OrderCentral.Xamarin.ViewModels;
using OrderCentral.Xamarin.Tools;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using ViewCell = Xamarin.Forms.ViewCell;

namespace OrderCentral.Xamarin.Views
{
    public partial class OrderSendConfirmationPage : ContentPage
    {
        #region Datasources
                
        internal static readonly DataTemplate lineItemDataTemplate = new DataTemplate(() =>
        {
            ViewCell viewCell = new ViewCell
            {
                Height = 40
            };

            Grid grid = new Grid();

            // The fixed 20-unit first column stays empty and acts as a left indent; as the only
            // star column, the second takes all remaining width, so its weight of 9 has no effect.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9, GridUnitType.Star) });

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var title = new Label
            {
                TextColor = (Color)App.Current.Resources["DarkGray"],
                FontSize = (double)App.Current.Resources["FontProductCellTitle"],
                FontAttributes = FontAttributes.Bold
            };
            // Binds by name against each row's BindingContext; an item without Title leaves the
            // label blank.
            title.SetBinding(Label.TextProperty, "Title");
            title.SetValue(Grid.ColumnProperty, 1);
            title.SetValue(Grid.RowProperty, 0);

            // VerticalOptions centres the label within the row, while VerticalTextAlignment
            // centres its text inside the label.
            title.VerticalOptions = LayoutOptions.Center;
            title.VerticalTextAlignment = TextAlignment.Center;
            title.FontFamily = new OnPlatform<string>
                        {
                            Android = "Droid Sans Bold",
                            iOS = "System Bold"
                        };

            grid.Children.Add(title);
            viewCell.View = grid;
            return viewCell;
        });
        #endregion
    }
}
