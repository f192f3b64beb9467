/*
 * Builds the order item view in code: a header showing the item count and a date picker limited by
 * bound minimum and maximum dates, a list that picks one of two row templates, a detail panel and
 * a button.
 */
using OrderCentral.Xamarin.Behaviors;
using OrderCentral.Xamarin.CustomViews;
using OrderCentral.Xamarin.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    public partial class ItemListContentView : ContentView
    {
        /// <summary>
        /// Holds this view itself and is registered under the name "PageBody" at the end of
        /// InitializeComponent, which the order item rows look up to bind their delete command to
        /// this view's BindingContext.
        /// </summary>
        private ItemListContentView PageBody;
        private DatePicker DeliveryDatePicker;
        private ListView ItemsList;
        private ProductDetailContentPage ProductDetail;

        private object CreateLabelAndInventoryItemCell() => new LabelAndInventoryItemTemplate(this).LoadDataTemplate();

        /// <summary>
        /// Star rows split the height 12:36:40:12 out of 100, so the list spans rows 1 and 2 (76
        /// percent) and the product detail panel overlaps the list's lower part in row 2, moved
        /// 1000 units to the left while visible.
        /// </summary>
        private void InitializeComponent()
        {
            var orderItemTemplate = new DataTemplate(CreateOrderItemCell);
            var labelAndInventoryItemTemplate = new DataTemplate(CreateLabelAndInventoryItemCell);

            var templateSelector = new BarcodeScannerPageListItemTemplateSelector
            {
                OrderTemplate = orderItemTemplate,
                LabelInventoryTemplate = labelAndInventoryItemTemplate
            };

            var templates = new ResourceDictionary();
            templates.Add("OrderItemTemplate", orderItemTemplate);
            templates.Add("LabelAndInventoryItemTemplate", labelAndInventoryItemTemplate);
            templates.Add("ItemsListTemplateSelector", templateSelector);

            Resources.Add("BooleanInverter", new NegateBooleanConverter());
            Resources.Add(templates);

            var mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(12, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(36, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(12, GridUnitType.Star) });

            var headerGrid = new Grid { Padding = new Thickness(0, 5, 0, 5) };
            Grid.SetRow(headerGrid, 0);
            Grid.SetColumn(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var numberOfItemsCaption = new Label
            {
                Text = (string)new TranslateExtension { Text = "NumberOfItems" }.ProvideValue(null),
                TextColor = (Color)FindResource("DarkGray"),
                HorizontalOptions = LayoutOptions.Center,
                FontSize = (double)FindResource("FontPageHeaderItems")
            };
            Grid.SetColumn(numberOfItemsCaption, 0);
            Grid.SetRow(numberOfItemsCaption, 0);
            headerGrid.Children.Add(numberOfItemsCaption);

            var numberOfItemsLabel = new Label
            {
                TextColor = (Color)FindResource("DarkGray"),
                FontSize = (double)FindResource("FontProductCardTitle"),
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(numberOfItemsLabel, 0);
            Grid.SetRow(numberOfItemsLabel, 1);
            numberOfItemsLabel.SetBinding(Label.TextProperty, new Binding("NumberOfItems"));
            headerGrid.Children.Add(numberOfItemsLabel);

            var separator = new BoxView
            {
                WidthRequest = 1d,
                HeightRequest = 30d,
                BackgroundColor = (Color)FindResource("LightGray"),
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, 1);
            Grid.SetRowSpan(separator, 2);
            headerGrid.Children.Add(separator);

            var deliveryDateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                TextColor = (Color)FindResource("DarkGray"),
                FontSize = (double)FindResource("FontPageHeaderItems")
            };
            Grid.SetColumn(deliveryDateLabel, 2);
            Grid.SetRow(deliveryDateLabel, 0);
            deliveryDateLabel.SetBinding(Label.TextProperty, new Binding("DeliveryDateText"));
            headerGrid.Children.Add(deliveryDateLabel);

            var deliveryDatePicker = new DatePicker
            {
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                TextColor = (Color)FindResource("Blue"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(DatePicker)),
                VerticalOptions = LayoutOptions.Start,
                Format = "yyyy-MM-dd"
            };
            deliveryDatePicker.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsDateChangeEnabled"));
            deliveryDatePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding("MinimumDeliveryDate"));
            deliveryDatePicker.SetBinding(DatePicker.MaximumDateProperty, new Binding("MaximumDeliveryDate"));
            Grid.SetColumn(deliveryDatePicker, 2);
            Grid.SetRow(deliveryDatePicker, 1);
            deliveryDatePicker.SetBinding(DatePicker.DateProperty, new Binding("ChosenDate", BindingMode.TwoWay));

            var focusedBehavior = new EventToCommandBehavior();
            focusedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Focused");
            focusedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("DatePickerFocused"));
            deliveryDatePicker.Behaviors.Add(focusedBehavior);

            var unfocusedBehavior = new EventToCommandBehavior();
            unfocusedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Unfocused");
            unfocusedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("DatePickerUnfocused"));
            deliveryDatePicker.Behaviors.Add(unfocusedBehavior);

            headerGrid.Children.Add(deliveryDatePicker);
            mainGrid.Children.Add(headerGrid);

            var itemsList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                RowHeight = 80,
                ItemTemplate = templateSelector
            };
            Grid.SetColumn(itemsList, 0);
            Grid.SetRow(itemsList, 1);
            Grid.SetRowSpan(itemsList, 2);
            itemsList.SetBinding(ListView.ItemsSourceProperty, new Binding("ItemsListSource"));
            itemsList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedItem", BindingMode.TwoWay));
            mainGrid.Children.Add(itemsList);

            var productDetail = new ProductDetailContentPage
            {
                IsVisible = true,
                TranslationX = -1000d
            };
            Grid.SetColumn(productDetail, 0);
            Grid.SetRow(productDetail, 2);
            mainGrid.Children.Add(productDetail);

            var iconizedButton = new IconizedButtonView();
            Grid.SetColumn(iconizedButton, 0);
            Grid.SetRow(iconizedButton, 3);
            mainGrid.Children.Add(iconizedButton);

            PageBody = this;
            NameScope.SetNameScope(this, new NameScope());
            NameScope.GetNameScope(this).RegisterName("PageBody", PageBody);
            DeliveryDatePicker = deliveryDatePicker;
            ItemsList = itemsList;
            ProductDetail = productDetail;

            Content = mainGrid;
        }

        private object FindResource(string key)
        {
            object value;
            // Keys found in this view's own resources take precedence; otherwise the
            // application-wide dictionary is used, and its indexer throws if the key is missing
            // there too.
            if (Resources.TryGetValue(key, out value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
