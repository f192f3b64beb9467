/*
 * Scanner page: the IBarcodeScanner that the order, inventory, label and search scanner actions
 * drive. Codes from the scanner handler, the button, the product detail card's quantity and price,
 * back and the list's delete all go to the actions given as navigation data; the actions answer
 * through the button text, the item list, the detail card, dialogs and back navigation.
 */
using OrderCentral.Xamarin.BusinessLogic;
using OrderCentral.Xamarin.Constants;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Interfaces;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    /// <summary>
    /// Implements IBarcodeScanner so that the actions object given as navigation data can drive
    /// this page. InitializeAsync hands that object this instance, and the actions then change the
    /// page through ShowItemDetailDialog, CloseItemDetailDialog, ShowDialog, ShowQuestionDialog and
    /// NavigationGoBack. Most bindable properties here keep no state of their own and read straight
    /// from the actions.
    /// </summary>
    internal class BarcodeScannerPageViewModel : ViewModelBase, IBarcodeScanner
    {
        private readonly IBarcodeScannerHandler _scannerHandler;
        /// <summary>
        /// Set only in InitializeAsync. The properties read it through ?., so before that they
        /// return null, zero, the current time or Color.Default. The commands, message handlers and
        /// scanner event handlers use it without a null check, so they depend on InitializeAsync
        /// having run first.
        /// </summary>
        private IBarcodeScannerActions _actions;
        private ObservableCollection<IItemListItem> _listItems = new ObservableCollection<IItemListItem>();
        /// <summary>
        /// Holds the localized scan text until InitializeAsync replaces it with the actions' own
        /// button text.
        /// </summary>
        private string _text = Localization.ScanNow;
        private bool _productDetailVisible;

        public BarcodeScannerPageViewModel(IBarcodeScannerHandler scannerHandler)
        {
            _scannerHandler = scannerHandler;
            IconizedButtonTapped = new Command(IconizedButtonTap);
            // The actions receive the row behind the list entry (its ParentItem), not the list
            // entry itself.
            DeleteItemCommand = new Command<IItemListItem>(item => _actions.DeleteRowFromOrder(item.ParentItem));
        }

        public ICommand IconizedButtonTapped { get; }

        public ICommand DeleteItemCommand { get; }

        public string PageTitle => _actions?.GetScanPageTitle();

        public int NumberOfItems => _actions?.GetNumberOfItems() ?? 0;

        public string DeliveryDateText => _actions?.GetDateText();

        /// <summary>
        /// Before the actions are set, the getter falls back to DateTime.Now and the setter does
        /// nothing.
        /// </summary>
        public DateTime ChosenDate
        {
            get => _actions?.GetSelectedDate() ?? DateTime.Now;
            set => _actions?.SetSelectedDate(value);
        }

        public bool ProductDetailVisible
        {
            get => _productDetailVisible;
            set { _productDetailVisible = value; RaisePropertyChanged(() => ProductDetailVisible); }
        }

        /// <summary>
        /// The getter always returns null, so the bound list holds no lasting selection. Setting a
        /// row makes its ParentItem the actions' current item, sends the row to the detail card
        /// through OrderRowSelected and shows the card.
        /// </summary>
        public IItemListItem SelectedItem
        {
            get => null;
            set
            {
                // A null value, such as the one sent when a selection is cleared, is ignored and
                // leaves the current item unchanged.
                if (value == null)
                {
                    return;
                }

                _actions.CurrentItem = value.ParentItem;
                MessagingCenter.Send<object, IItemListItem>(this, MessageKeys.OrderRowSelected, value);
                ProductDetailVisible = true;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// The setter also raises ButtonColor, so the binding re-reads the colour from the actions
        /// whenever the button text changes.
        /// </summary>
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
                RaisePropertyChanged(() => ButtonColor);
            }
        }

        /// <summary>
        /// Icon and ButtonColor are read from the actions on every get. Assigning either of them
        /// stores nothing; it only raises the change notification so that the view reads the value
        /// again.
        /// </summary>
        public string Icon
        {
            get => _actions?.GetScanButtonIcon();
            set => RaisePropertyChanged(() => Icon);
        }

        public Color ButtonColor
        {
            get => _actions?.GetScanButtonColor() ?? Color.Default;
            set => RaisePropertyChanged(() => ButtonColor);
        }

        /// <summary>
        /// Replacing the list also raises NumberOfItems, so the count shown is read from the
        /// actions again together with the new list.
        /// </summary>
        public ObservableCollection<IItemListItem> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
                RaisePropertyChanged(() => NumberOfItems);
            }
        }

        /// <summary>
        /// The navigation data must be an IBarcodeScannerActions; any other type makes the cast
        /// throw. The actions are stored before Initialize(this) so that their callbacks find them
        /// in place. The list and the button text are filled next. Last come the notifications for
        /// properties that only forward to the actions, because bindings had read their fallback
        /// values before the actions were set.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            _actions = (IBarcodeScannerActions)navigationData;
            _actions.Initialize(this);
            _actions.UpdateDisplayedItemsList();
            Text = _actions.GetScanButtonText();
            RaisePropertyChanged(() => PageTitle);
            RaisePropertyChanged(() => DeliveryDateText);
            RaisePropertyChanged(() => ChosenDate);
            RaisePropertyChanged(() => Icon);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The scanner handler is initialized, and its events attached, each time the page appears.
        /// OnPageDisappearing detaches the same handlers and unsubscribes the same messages, so a
        /// page that reappears does not end up with a second set of handlers.
        /// </summary>
        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            _scannerHandler.Initialize();
            _scannerHandler.BarcodeFoundEvent += OnBarcodeFound;
            _scannerHandler.BarcodeScannerTimedOutEvent += OnBarcodeTimedOut;
            MessagingCenter.Subscribe<object>(this, MessageKeys.ScannerPageBackPressed, sender => _actions.OnBackButtonPressed());
            MessagingCenter.Subscribe<object>(this, MessageKeys.BarcodeScannerPageSend, sender => IconizedButtonTap());
            MessagingCenter.Subscribe<object, double>(this, MessageKeys.OrderRowQuantityChanged, (sender, qty) => _actions.OnQuantityChanged(qty));
            MessagingCenter.Subscribe<object, double>(this, MessageKeys.ItemPriceChanged, (sender, price) => _actions.OnPriceChanged(price));
            // When the detail card closes, the actions are told first, then the card is hidden,
            // then the button text is read again from the actions.
            MessagingCenter.Subscribe<object>(this, MessageKeys.ItemDetailCardWasClosed, sender =>
            {
                _actions.OnDismissItemClicked();
                CloseItemDetailDialog();
                Text = _actions.GetScanButtonText();
            });
        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            _scannerHandler.BarcodeFoundEvent -= OnBarcodeFound;
            _scannerHandler.BarcodeScannerTimedOutEvent -= OnBarcodeTimedOut;
            _scannerHandler.DeInitialize();
            // ScannerCleanup is broadcast only after the scanner events are detached and the
            // handler is deinitialized.
            MessagingCenter.Send<object>(this, MessageKeys.ScannerCleanup);
            MessagingCenter.Unsubscribe<object>(this, MessageKeys.ScannerPageBackPressed);
            MessagingCenter.Unsubscribe<object>(this, MessageKeys.BarcodeScannerPageSend);
            MessagingCenter.Unsubscribe<object, double>(this, MessageKeys.OrderRowQuantityChanged);
            MessagingCenter.Unsubscribe<object, double>(this, MessageKeys.ItemPriceChanged);
            MessagingCenter.Unsubscribe<object>(this, MessageKeys.ItemDetailCardWasClosed);
        }

        private void OnBarcodeFound(object sender, EventArgs e)
        {
            // The event arguments are cast to BarcodeFoundEventArgs, and the actions run on the UI
            // thread because they update bound properties and open dialogs. The timeout handler
            // below does not marshal; it calls the actions on whatever thread raised the event.
            Device.BeginInvokeOnMainThread(() => _actions.OnBarcodeRecognized(((BarcodeFoundEventArgs)e).Barcode));
        }

        private void OnBarcodeTimedOut(object sender, EventArgs e)
        {
            _actions.OnBarcodeNotRecognized();
        }

        /// <summary>
        /// wasEditing is captured before the awaited call, so whether the card closes depends on
        /// whether an item was current at the moment of the tap. ScannerButtonTapped is sent
        /// afterwards in every case.
        /// </summary>
        private async void IconizedButtonTap()
        {
            var wasEditing = _actions.CurrentItem != null;
            await _actions.OnScanButtonPressed();
            if (wasEditing)
            {
                CloseItemDetailDialog();
            }

            MessagingCenter.Send<object, bool>(this, MessageKeys.ScannerButtonTapped, true);
        }

        /// <summary>
        /// The item reaches the card through ItemWasSet before the card is made visible. The
        /// quantity focus request is sent only when the caller asks for it.
        /// </summary>
        public void ShowItemDetailDialog(IBaseRow item, bool requestQuantityFocus)
        {
            MessagingCenter.Send<object, IBaseRow>(this, MessageKeys.ItemWasSet, item);
            ProductDetailVisible = true;
            if (requestQuantityFocus)
            {
                MessagingCenter.Send<object>(this, MessageKeys.ItemDetailRequestQuantityFocus);
            }
        }

        public void CloseItemDetailDialog()
        {
            ProductDetailVisible = false;
        }

        /// <summary>
        /// The alert is started but not awaited, so this method returns before the user dismisses
        /// it.
        /// </summary>
        public void ShowDialog(string text, string title, string okButtonText)
        {
            DialogService.ShowAlertAsync(text, title, okButtonText);
        }

        public void NavigationGoBack()
        {
            NavigationService.RemoveLastFromBackStackAsync();
        }

        /// <summary>
        /// Exactly one of the two callbacks runs, after the user answers. The method is async void,
        /// so the caller continues at once and does not wait for the answer.
        /// </summary>
        public async void ShowQuestionDialog(string title, string message, string yes, string no, Action onAcceptedAction, Action onNotAcceptedAction)
        {
            if (await DialogService.ShowConfirmAsync(message, title, yes, no))
            {
                onAcceptedAction();
            }
            else
            {
                onNotAcceptedAction();
            }
        }
    }
}
