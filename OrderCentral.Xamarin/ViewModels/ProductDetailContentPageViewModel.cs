/*
 * Holds the product detail card for one order, inventory or label row at a time. The row arrives
 * through the OrderRowSelected or ItemWasSet messages, and SetNewItem copies its name, barcode,
 * pack size, picture path, price and quantity into bindable properties. Text typed into the
 * quantity and price entries is trimmed to the allowed number of decimals, parsed with either
 * separator and broadcast as OrderRowQuantityChanged and ItemPriceChanged. Closing the card sends
 * -1 for both, and clearing the price sends -2. Subscriptions are added in the constructor and on
 * page appearance and removed on disappearance, and a NumericEntryLostFocus message starts the
 * repeated-digit warning when that setting is on.
 */
using System;
using OrderCentral.Xamarin.Services.Abstractions;
using Xamarin.Forms;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Resources;
using System.Threading.Tasks;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Domain.Models;
using System.Windows.Input;
using System.Globalization;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.Domain.Models.Inventory;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class ProductDetailContentPageViewModel : ViewModelBase
    {
        private string _lastBarcodeFound = "";
        private string _name = "";
        private double? _price;
        private string _package = "";
        private string _imagePath = "";
        private double _quantity = 1;
        private bool _priceVisible = false;
        /// <summary>
        /// While true, the next accepted price raises PropertyChanged for PriceStr so the entry
        /// shows the parsed value. After that, later edits raise it only when a digit was trimmed.
        /// </summary>
        private bool _isInitialPriceSetting = true;
        /// <summary>
        /// Works like _isInitialPriceSetting for StrQuantity. SetNewItem and the increase and
        /// decrease commands set it back to true.
        /// </summary>
        private bool _isInitialQuantitySetting = true;

        /// <summary>
        /// Current row. Its type decides the quantity decimals, price visibility and label quantity
        /// visibility.
        /// </summary>
        IBaseRow _item = null;
        private bool _isProductUpdated = false;
        /// <summary>
        /// The price allows one digit fewer than this after the separator. Quantities of rows that
        /// are not order or label rows allow this many.
        /// </summary>
        private const int MaxNumberOfDecimalPlaces = 3;
        public string _articleNumber = "";
        private ISettingsService _settingsService;

        public ICommand IncreaseQuantityCommand { get; private set; }
        public ICommand DecreaseQuantityCommand { get; private set; }
        public ICommand CloseDetailCommand { get; private set; }

        public bool IsQuantityVisible
        {
            // True unless the row is a LabelRow and the setting hides label quantities. With no
            // settings service it is also true.
            get => _settingsService == null || !(_item is LabelRow) || _settingsService.IsLabelQuantityVisible;
            set
            {
                // The assigned value is ignored. Assigning only makes bindings re-read the getter,
                // which SetNewItem relies on after changing _item.
                RaisePropertyChanged(() => IsQuantityVisible);
            }
        }

        public bool IsItemsInPackVisible
        {
            // Read straight from settings, with no change notification.
            get => _settingsService.IsItemsInPackVisible;
        }

        public string ArticleNumber
        {
            get => _articleNumber;
            set
            {
                _articleNumber = value;
                RaisePropertyChanged(() => ArticleNumber);
            }
        }

        public ProductDetailContentPageViewModel(ISettingsService settingsService)
        {
            _settingsService = settingsService;
            IncreaseQuantityCommand = new Command(IncreaseQuantity);
            DecreaseQuantityCommand = new Command(DecreaseQuantity);
            CloseDetailCommand = new Command(CloseDetailWindow);

            SubscribeForMessages();
        }

        private void SubscribeForMessages()
        {
            // Removing the handlers before adding them keeps one handler per message, because this
            // runs from both the constructor and OnPageAppearing.
            MessagingCenter.Unsubscribe<object, IBaseRow>(this, "ItemWasSet");
            MessagingCenter.Unsubscribe<object, IItemListItem>(this, "OrderRowSelected");
            MessagingCenter.Unsubscribe<object>(this, "NumericEntryLostFocus");

            MessagingCenter.Subscribe<object, IItemListItem>(this, "OrderRowSelected", (sender, arg) =>
            {
                if (arg == null || arg.ParentItem == null)
                {
                    return;
                }

                SetNewItem(arg.ParentItem);
                // Mirrors the row's IsUpdatingQty flag after the row is loaded.
                IsProductUpdated = arg.ParentItem.IsUpdatingQty;
            });

            MessagingCenter.Subscribe<object, IBaseRow>(this, "ItemWasSet", (sender, arg) =>
            {
                if (arg == null)
                {
                    return;
                }

                SetNewItem(arg);
                IsProductUpdated = arg.IsUpdatingQty;
            });

            MessagingCenter.Subscribe<object>(this, "NumericEntryLostFocus", async (sender) =>
            {
                if (_settingsService.ShouldWarnOnDoubleTap)
                {
                    // Checks the quantity as StrQuantity formats it, not the raw entry text, so
                    // trailing zeros after the separator are already dropped.
                    await CheckDoubleTap(StrQuantity);
                }
            });
        }

        public void SetNewItem(IBaseRow item)
        {
            // Both flags are reset first so that the price and quantity assigned below count as
            // initial values.
            _isInitialPriceSetting = true;
            _isInitialQuantitySetting = true;

            _item = item;
            // Setting the field directly means loading a row sends no OrderRowQuantityChanged
            // message. It also makes the NumQuantity assignment below return early because the
            // values already match, so StrQuantity is raised explicitly at the end.
            _quantity = item.Quantity;

            if (LastBarcode != item.Item.Id)
            {
                LastBarcode = item.Item.Id;
            }

            if (item.Item is NonExistingItem)
            {
                // The Name getter returns upper case, so this comparison usually differs. The
                // setter's own check against the stored text is what skips unchanged names.
                if (Name != Localization.UnknownItemTitle)
                {
                    Name = Localization.UnknownItemTitle;
                }
            }
            else
            {
                if (Name != item.Item.Description)
                {
                    Name = item.Item.Description;
                }
            }

            // Goes through the PriceStr setter, so a price that differs from the previous row's is
            // broadcast as ItemPriceChanged. An empty price after a priced row sends -2.
            PriceStr = GetPriceFromRow(item);

            // A pack size of 0 shows nothing. Otherwise 12 shows as 12 and 2.5 as 2.5, using the
            // current culture's separator.
            if (item.Item.PackageSize != 0)
            {
                // display package size using max 3 decimal places
                Package = item.Item.PackageSize.ToString("0.###");
            }
            else
            {
                Package = "";
            }


            if (!(item.Item is NonExistingItem))
            {
                // With images enabled the path is the settings base path followed by the item id,
                // and otherwise it is empty. A non-existing item gets the fixed MissingItem image.
                ImagePath = !_settingsService.UseItemImages ? string.Empty : _settingsService.ImagesBasePath + item.Item.ItemId;
            }
            else
            {
                ImagePath = "MissingItem";
            }

            NumQuantity = item.Quantity;

            if (item is OrderRow)
            {
                // Order rows hide the price, and all other rows show it.
                IsPriceVisible = false;
            }
            else
            {
                IsPriceVisible = true;
            }

            IsQuantityVisible = true;

            ArticleNumber = item.Item.ItemId;

            RaisePropertyChanged(() => StrQuantity);
        }

        string GetPriceFromRow(IBaseRow item)
        {
            // A nullable price matches the double pattern only when it has a value. A missing
            // inventory or label price therefore gives an empty string, and any other row type
            // gets 0.00.
            if (item is InventoryRow)
            {
                if (((InventoryRow)item).Price is double price)
                {
                    return price.ToString("0.00");
                }

                return "";
            }
            else if (item is LabelRow)
            {
                if (((LabelRow)item).Price is double price)
                {
                    return price.ToString("0.00");
                }

                return "";
            }

            return 0.0.ToString("0.00");
        }

        /// <summary>
        /// The -1 and -2 values cannot come from typed input, because parsing with
        /// AllowDecimalPoint rejects a sign, so they never collide with a parsed value.
        /// </summary>
        private void CloseDetailWindow()
        {
            //Close detail window
            MessageQuantityChanged(-1);

            //Close Price window
            MessagePriceChanged(-1);

            MessagingCenter.Send<object>(this, "ItemDetailCardWasClosed");
            MessagingCenter.Send<object>(this, "HideProductDetailDialog");
        }

        private void IncreaseQuantity()
        {
            // Setting the flag makes the change raise PropertyChanged so the entry shows the new
            // value. For example, 2 goes to NumQuantity as 3, is formatted as 3.000 and is parsed
            // back to 3.
            _isInitialQuantitySetting = true;
            NumQuantity++;
            MessageQuantityChanged(_quantity);
        }

        private void DecreaseQuantity()
        {
            // NumQuantity ignores 0, so decreasing from 1 leaves the quantity at 1. A result below
            // zero, such as from 0.5, fails to parse because of its sign and is dropped. The
            // message below still sends the unchanged quantity.
            if (NumQuantity > 0)
            {
                _isInitialQuantitySetting = true;
                NumQuantity--;
                MessageQuantityChanged(_quantity);
            }
        }

        public string LastBarcode
        {
            get => _lastBarcodeFound;
            set
            {
                if (_lastBarcodeFound.Equals(value))
                {
                    return;
                }

                _lastBarcodeFound = value;
                RaisePropertyChanged(() => LastBarcode);
            }
        }

        public bool IsProductUpdated
        {
            get => _isProductUpdated;
            set
            {
                if (_isProductUpdated != value)
                {
                    _isProductUpdated = value;
                }

                // Raises on every assignment, even when the value is unchanged.
                RaisePropertyChanged(() => IsProductUpdated);
            }
        }

        public string Name
        {
            // Upper-cased with the current culture on each read, while the stored text keeps its
            // original case.
            get => _name.ToUpper();
            set
            {
                if (_name != null && _name.Equals(value))
                {
                    return;
                }

                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public bool IsPriceVisible
        {
            get => _priceVisible;
            set
            {
                _priceVisible = value;
                RaisePropertyChanged(() => IsPriceVisible);
            }
        }

        public string PriceStr
        {
            get
            {
                if (_price == null || !_price.HasValue)
                {
                    return "";
                }

                // Shows at most two decimals, for example 1.5 as 1.5 and 3 as 3.
                return _price.Value.ToString("0.##");
            }

            set
            {
                string val = value;

                // Clearing a price that is already empty does nothing. Clearing a set price nulls
                // it, refreshes the entry and sends -2.
                if (_price == null && string.IsNullOrEmpty(val))
                {
                    return;
                }

                if (string.IsNullOrEmpty(val))
                {
                    _price = null;
                    RaisePropertyChanged(() => PriceStr);
                    MessagePriceChanged(-2);
                    return;
                }

                bool forceChange = false;

                // Check and remove additional decimal places
                // This should not work very well with localized strings.
                string decSymbol = "";
                if (val.Contains("."))
                {
                    decSymbol = ".";
                }
                else if (val.Contains(","))
                {
                    decSymbol = ",";
                }

                if (!String.IsNullOrEmpty(decSymbol))
                {
                    int index = val.IndexOf(decSymbol);
                    // More than two digits after the separator removes only the last character.
                    // For example, 1.234 becomes 1.23 and forces a refresh so the entry shows the
                    // trimmed text.
                    if (val.Length - 1 - index > MaxNumberOfDecimalPlaces - 1)
                    {
                        val = val.Remove(val.Length - 1);
                        forceChange = true;
                    }
                }

                double price = -1f;
                // AllowDecimalPoint accepts no sign or group separator, so text using the other
                // separator fails first. Swapping the separator retries the parse, for example 1,5
                // under a period culture becomes 1.5. Text that parses neither way is ignored and
                // the old price is kept.
                if (!Double.TryParse(val, NumberStyles.AllowDecimalPoint,
                    CultureInfo.CurrentCulture, out price))
                {
                    string exchange = "";
                    if (val.Contains(","))
                    {
                        exchange = val.Replace(",", ".");
                    }
                    else if (val.Contains("."))
                    {
                        exchange = val.Replace(".", ",");
                    }

                    if (!Double.TryParse(exchange, NumberStyles.AllowDecimalPoint,
                                    CultureInfo.CurrentCulture, out price))
                    {
                        return;
                    }
                }

                // An unchanged price on a normal edit sends nothing.
                if (_price == price && !forceChange)
                {
                    return;
                }

                _price = price;

                // After the first value, PropertyChanged is raised only when a digit was trimmed,
                // so ordinary typing does not rewrite the entry.
                if (_isInitialPriceSetting)
                {
                    _isInitialPriceSetting = false;
                    RaisePropertyChanged(() => PriceStr);
                }
                else if (forceChange)
                {
                    RaisePropertyChanged(() => PriceStr);
                }

                MessagePriceChanged(_price.Value);
            }
        }

        public string Package
        {
            get => _package;
            set
            {
                if (_package != null && _package.Equals(value))
                {
                    return;
                }

                _package = value;
                RaisePropertyChanged(() => Package);
            }
        }

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                if (_imagePath != null && _imagePath.Equals(value))
                {
                    return;
                }

                _imagePath = value;
                RaisePropertyChanged(() => ImagePath);
            }
        }

        public string StrQuantity
        {
            // Shows up to three decimals, for example 2.5 as 2.5.
            get => _quantity.ToString("0.###");
            set
            {
                try
                {
                    string val = value;

                    // An empty entry keeps the previous quantity and sends nothing.
                    if (string.IsNullOrEmpty(val))
                    {
                        return;
                    }

                    bool forceChange = false;

                    // Check and remove decimal places
                    // This should not work very well with localized strings.
                    if (_item is OrderRow || _item is LabelRow)
                    {
                        // Order and label rows take whole quantities. Any separator removes the
                        // last character, so typing 3, gives 3 and forces a refresh that shows 3.
                        if (value.Contains(".") || value.Contains(","))
                        {
                            val = val.Remove(val.Length - 1);
                            forceChange = true;
                        }
                    }
                    else
                    {
                        string decSymbol = "";
                        if (val.Contains("."))
                        {
                            decSymbol = ".";
                        }
                        else if (val.Contains(","))
                        {
                            decSymbol = ",";
                        }

                        if (!string.IsNullOrEmpty(decSymbol))
                        {
                            int index = val.IndexOf(decSymbol);
                            // Other rows trim a fourth decimal one character at a time, for
                            // example 1.2345 becomes 1.234.
                            if (val.Length - 1 - index > MaxNumberOfDecimalPlaces)
                            {
                                val = val.Remove(val.Length - 1);
                                forceChange = true;
                            }
                        }
                    }

                    double quantity = -1f;

                    // Uses the same separator fallback as the price, and text that parses neither
                    // way is ignored.
                    if (!Double.TryParse(val, NumberStyles.AllowDecimalPoint,
                            CultureInfo.CurrentCulture, out quantity))
                    {
                        string exchange = "";
                        if (val.Contains(","))
                        {
                            exchange = val.Replace(",", ".");
                        }
                        else if (val.Contains("."))
                        {
                            exchange = val.Replace(".", ",");
                        }

                        if (!Double.TryParse(exchange, NumberStyles.AllowDecimalPoint,
                                    CultureInfo.CurrentCulture, out quantity))
                        {
                            return;
                        }
                    }

                    if (_quantity == quantity && !forceChange)
                    {
                        return;
                    }

                    _quantity = quantity;

                    // Same rule as the price: only the first value or a trimmed value rewrites the
                    // entry.
                    if (_isInitialQuantitySetting)
                    {
                        _isInitialQuantitySetting = false;
                        RaisePropertyChanged(() => StrQuantity);
                    }
                    else if (forceChange)
                    {
                        RaisePropertyChanged(() => StrQuantity);
                    }

                    MessageQuantityChanged(_quantity);
                }
                catch (Exception)
                {
                    // Any exception resets the quantity to 1 without raising a notification or
                    // sending a message.
                    _quantity = 1;
                }
            }
        }

        public double NumQuantity
        {
            get => _quantity;
            set
            {
                // Equal values and 0 are ignored. Other values are formatted with three decimals
                // and routed through StrQuantity so trimming, parsing and the message apply to
                // them too.
                if (_quantity == value || value == 0)
                {
                    return;
                }

                StrQuantity = value.ToString("0.000");
            }
        }

        private async Task CheckDoubleTap(string val)
        {
            if (val.Length < 2)
            {
                return;
            }

            bool doubleTapped = false;
            // Flags any two equal adjacent characters, for example 100 or 1.22. A single character
            // is never checked.
            for (int i = 0; i < val.Length - 1; i++)
            {
                if (val[i] == val[i + 1])
                {
                    doubleTapped = true;
                }
            }

            if (doubleTapped)
            {
                // Answering No asks for focus back on the quantity entry. Answering Yes keeps the
                // value as it is.
                if (!await DialogService.ShowConfirmAsync(Localization.WarnOnDoubleTapMessage, Localization.WarnOnDoubleTapTitle, Localization.Yes,
                Localization.No))
                {
                    MessagingCenter.Send<object>(this, "ItemDetailRequestQuantityFocus");
                    return;
                }
            }
        }

        private void MessageQuantityChanged(double qty)
        {
            // The payload is the current quantity, or -1 from CloseDetailWindow.
            MessagingCenter.Send<object, double>(this, "OrderRowQuantityChanged", qty);
        }

        private void MessagePriceChanged(double price)
        {
            // The payload is the parsed price, -1 on close or -2 when cleared.
            MessagingCenter.Send<object, double>(this, "ItemPriceChanged", price);
        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            SubscribeForMessages();
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();

            // While the page is hidden, row selections and focus-loss messages are not handled
            // until OnPageAppearing subscribes again.
            MessagingCenter.Unsubscribe<object, IBaseRow>(this, "ItemWasSet");
            MessagingCenter.Unsubscribe<object, IItemListItem>(this, "OrderRowSelected");
            MessagingCenter.Unsubscribe<object>(this, "NumericEntryLostFocus");
        }
    }
}
