/*
 * Runs a confirmation screen that either sends an Order it receives at navigation or shows an
 * OrderConfirmation it receives instead. After that it lets the user resend, save the sent rows as
 * a template, delete that template, or update it before leaving. InitializeAsync chooses the path
 * from the type of the navigation data. An Order goes through StartSendingOrder and then
 * SendingCompletedNoError or SendingCompletedWithError, while an OrderConfirmation goes through
 * SetupOrderConfirmation, and a confirmation with rows ends in SetupListItems either way.
 * _orderToSend and _orderConfirmation are the state that the command handlers read, so resend and
 * template actions depend on which of them the chosen path filled. The star state lives in
 * IsFavoriteActive, which template commands flip before awaiting dialogs and flip back when the
 * user cancels or template creation fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using OrderCentral.Xamarin.DataAccess;
using OrderCentral.Xamarin.Domain.Models;
using OrderCentral.Xamarin.Domain.Models.Base;
using OrderCentral.Xamarin.Domain.Models.Order;
using OrderCentral.Xamarin.Domain.Models.OrderTemplate;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    /// <summary>
    /// All prompts and alerts go through DialogService, and leaving the page goes through
    /// NavigationService, both inherited from ViewModelBase.
    /// </summary>
    internal class OrderSendConfirmationPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled only when the page opens with an Order or when a resend rebuilds one from the
        /// confirmation; while it is null, WasTemplateModified reports no change.
        /// </summary>
        private Order _orderToSend;
        /// <summary>
        /// Comes either from the navigation data or from a successful send; the template, show-more
        /// and resend handlers read it without fetching it again.
        /// </summary>
        private OrderConfirmation _orderConfirmation;
        private IOrderService _orderService;
        private IOrderTemplateService _templateService;
        /// <summary>
        /// Starts true, like _isSpinning, so the page shows its sending state before
        /// InitializeAsync has run.
        /// </summary>
        private bool _isSending = true;
        private bool _showMoreVisible;
        private string _sendingMessage;
        private string _failedRowsText;
        private bool _isSpinning = true;
        /// <summary>
        /// Read from application resources during construction, so Application.Current must already
        /// hold a DarkGray entry when this view model is created.
        /// </summary>
        private Color _buttonColor = (Color)Application.Current.Resources["DarkGray"];
        private string _icon = "\uF058";
        private string _text = Resources.Localization.OK;
        private string _deliveryDateText;
        private string _headerText = "";
        private bool _isOKEnabled;
        private string _sentRowsText = "";
        private string _errorMessage;
        private string _orderId;
        private ObservableCollection<OrderSendConfirmationGroupViewModel> _listItems;
        private string _dateSent;
        private bool _isListVisible;
        private bool _isFavoriteVisible;
        private Color _statusColor = (Color)Application.Current.Resources["DarkGray"];
        private string _starFontAndroid;
        private string _starFontIos;
        private bool _isFavoriteActive;
        private string _starIconText;

        public ICommand IconizedButtonTapped { get; private set; }
        public ICommand FavoriteClicked { get; private set; }
        public ICommand ResendOrder { get; private set; }
        public ICommand ShowMoreClicked { get; private set; }

        /// <summary>
        /// Only stores the services and binds the four commands; no sending or loading starts until
        /// InitializeAsync.
        /// </summary>
        public OrderSendConfirmationPageViewModel(IOrderService orderService, IOrderTemplateService templateService)
        {
            _orderService = orderService;
            _templateService = templateService;
            IconizedButtonTapped = new Command(OKTapped);
            FavoriteClicked = new Command(FavClicked);
            ShowMoreClicked = new Command(ShowMoreClick);
            ResendOrder = new Command(ResendOrderClicked);
        }

        public bool IsSending
        {
            get
            {
                return _isSending;
            }
            set
            {
                _isSending = value;
                RaisePropertyChanged(() => IsSending);
            }
        }

        public bool ShowMoreVisible
        {
            get
            {
                return _showMoreVisible;
            }
            set
            {
                _showMoreVisible = value;
                RaisePropertyChanged(() => ShowMoreVisible);
                // The layout row properties are computed from this flag and have no fields of
                // their own, so they must be re-announced each time it changes.
                UpdateGridColumns();
            }
        }

        public string SendingMessage
        {
            get
            {
                return _sendingMessage;
            }

            set
            {
                _sendingMessage = value;
                RaisePropertyChanged(() => SendingMessage);
            }
        }

        public string FailedRowsText
        {
            get
            {
                return _failedRowsText;
            }

            set
            {
                _failedRowsText = value;
                RaisePropertyChanged(() => FailedRowsText);
            }
        }

        public bool IsSpinning
        {
            get
            {
                return _isSpinning;
            }
            set
            {
                _isSpinning = value;
                RaisePropertyChanged(() => IsSpinning);
            }
        }

        /// <summary>
        /// With the show-more line visible, the rows are DeliveryDate 3, SentRows 4, FailedRows 5,
        /// OrderId 6, DateSent 7 and List 8. Without it they are 2 through 7, and the list then
        /// spans two rows.
        /// </summary>
        public int DeliveryDateRow
        {
            get
            {
                if (ShowMoreVisible)
                {
                    return 3;
                }
                return 2;
            }
        }

        public int SentRowsRow
        {
            get
            {
                return DeliveryDateRow + 1;
            }
        }

        public int FailedRowsRow
        {
            get
            {
                return SentRowsRow + 1;
            }
        }

        public int OrderIdRow
        {
            get
            {
                return FailedRowsRow + 1;
            }
        }

        public int DateSentRow
        {
            get
            {
                return OrderIdRow + 1;
            }
        }

        public int ListRow
        {
            get
            {
                return DateSentRow + 1;
            }
        }

        /// <summary>
        /// The one or two row span keeps the list ending at grid row 8 in both layouts: 8 + 1 - 1 =
        /// 8 and 7 + 2 - 1 = 8.
        /// </summary>
        public int ListRowspan
        {
            get
            {
                if (ShowMoreVisible)
                {
                    return 1;
                }
                return 2;
            }
        }

        /// <summary>
        /// The view re-reads the computed row properties only when notified here, so a new derived
        /// row property must be added to this list or its binding stays stale.
        /// </summary>
        private void UpdateGridColumns()
        {
            RaisePropertyChanged(() => DeliveryDateRow);
            RaisePropertyChanged(() => SentRowsRow);
            RaisePropertyChanged(() => OrderIdRow);
            RaisePropertyChanged(() => DateSentRow);
            RaisePropertyChanged(() => ListRow);
            RaisePropertyChanged(() => ListRowspan);
            RaisePropertyChanged(() => FailedRowsRow);
        }

        public Color ButtonColor
        {
            get
            {
                return _buttonColor;
            }

            set
            {
                _buttonColor = value;
                RaisePropertyChanged(() => ButtonColor);
            }
        }

        public string Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                _icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        public string DeliveryDateText
        {
            get
            {
                return _deliveryDateText;
            }

            set
            {
                _deliveryDateText = value;
                RaisePropertyChanged(() => DeliveryDateText);
            }
        }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }

            set
            {
                _headerText = value;
                RaisePropertyChanged(() => HeaderText);
            }
        }

        public string SentRowsText
        {
            get
            {
                return _sentRowsText;
            }

            set
            {
                _sentRowsText = value;
                RaisePropertyChanged(() => SentRowsText);
            }
        }

        public bool IsOKEnabled
        {
            get
            {
                return _isOKEnabled;
            }

            set
            {
                _isOKEnabled = value;
                // Any assignment, true or false, also switches ButtonColor from its DarkGray start
                // to the Blue resource.
                ButtonColor = (Color)Application.Current.Resources["Blue"];
                RaisePropertyChanged(() => IsOKEnabled);
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }

            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public string OrderId
        {
            get
            {
                return _orderId;
            }

            set
            {
                _orderId = value;
                RaisePropertyChanged(() => OrderId);
            }
        }

        public ObservableCollection<OrderSendConfirmationGroupViewModel> ListItems
        {
            get
            {
                return _listItems;
            }
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public string DateSent
        {
            get
            {
                return _dateSent;
            }

            set
            {
                _dateSent = value;
                RaisePropertyChanged(() => DateSent);
            }
        }

        public bool IsListVisible
        {
            get
            {
                return _isListVisible;
            }

            set
            {
                _isListVisible = value;
                RaisePropertyChanged(() => IsListVisible);
            }
        }

        public bool IsFavoriteVisible
        {
            get
            {
                return _isFavoriteVisible;
            }

            set
            {
                _isFavoriteVisible = value;
                // Reassigning the current star state reruns ChangeStarFontAndText, so the star
                // font and glyph are set before the star becomes visible.
                IsFavoriteActive = _isFavoriteActive;
                RaisePropertyChanged(() => IsFavoriteVisible);
            }
        }

        /// <summary>
        /// Chooses the iOS font name only when the runtime platform is "iOS"; every other platform
        /// gets the Android-style file#family form.
        /// </summary>
        public string StarFont
        {
            get
            {
                if (Device.RuntimePlatform == "iOS")
                {
                    return StarFontIos;
                }
                return StarFontAndroid;
            }
        }

        public string StarFontAndroid
        {
            get
            {
                return _starFontAndroid;
            }

            set
            {
                // Raises a change only for StarFont, the bound property; a value equal to the
                // current one raises nothing.
                if(_starFontAndroid != value)
                {
                    _starFontAndroid = value;
                    RaisePropertyChanged(() => StarFont);
                }
            }
        }

        public string StarFontIos
        {
            get
            {
                return _starFontIos;
            }

            set
            {
                if (_starFontIos != value)
                {
                    _starFontIos = value;
                    RaisePropertyChanged(() => StarFont);
                }
            }
        }

        public bool IsFavoriteActive
        {
            get
            {
                return _isFavoriteActive;
            }
            set
            {
                // Has no notification of its own; the view sees the change only through the font
                // and icon properties set in ChangeStarFontAndText.
                _isFavoriteActive = value;
                ChangeStarFontAndText();
            }
        }

        /// <summary>
        /// Resets the display to its grey, spinning "sending" state before a resend. The chained
        /// assignment sets all six text properties to the empty string.
        /// </summary>
        private void ClearPage()
        {
            StatusColor = (Color)Application.Current.Resources["DarkGray"];
            IsFavoriteVisible = false;
            IsSpinning = true;
            HeaderText = Resources.Localization.SendingOrder;
            DeliveryDateText = SentRowsText = OrderId = DateSent = ErrorMessage = FailedRowsText = "";
            IsListVisible = false;
        }

        /// <summary>
        /// Asks for confirmation, then resends the current order. If there is no current order, as
        /// on a page opened from a stored confirmation, it first rebuilds one through the order
        /// service.
        /// </summary>
        private async void ResendOrderClicked()
        {
            var result = await DialogService.ShowConfirmAsync(
                            Resources.Localization.OrderSendConfirmationResendOrderMessage,
                            Resources.Localization.OrderSendConfirmationResendOrderTitle,
                            Resources.Localization.Yes,
                            Resources.Localization.No);

            if (result)
            {
                if (_orderToSend != null)
                {
                    ClearPage();
                    IsSending = true;
                    StartSendingOrder();
                }
                else if (_orderToSend == null && _orderConfirmation != null)
                {
                    // If the service returns null, the page is left unchanged and nothing is sent.
                    _orderToSend = _orderService.CreateOrderFromConfirmation(_orderConfirmation);
                    if(_orderToSend != null)
                    {
                        ClearPage();
                        IsSending = true;
                        StartSendingOrder();
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the star first so the icon reacts at once; each branch then confirms the change
        /// through a dialog or reverts the star.
        /// </summary>
        private async void FavClicked()
        {
            IsFavoriteActive = !IsFavoriteActive;
            if (IsFavoriteActive)
            {
                var templateName = await DialogService.ShowInputDialog(Resources.Localization.OrderSendConfirmationDoYouWantToCreateTemplate, Resources.Localization.OrderSendConfirmationTemplateTitle,
                    Resources.Localization.Yes, Resources.Localization.No, Resources.Localization.OrderSendConfirmationTemplateNamePlaceholder, false);
                // A cancelled or blank name reverts the star without calling the template service.
                if (!String.IsNullOrEmpty(templateName))
                {
                    var templateCreated = await CreateTemplateFromOrder(templateName);
                    if (templateCreated)
                    {
                        await DialogService.ShowAlertAsync(Resources.Localization.OrderSendConfirmationTemplateCreated, Resources.Localization.OrderSendConfirmationTemplateTitle, Resources.Localization.OK);
                        // The name is stored on the confirmation and persisted, so reopening this
                        // confirmation later shows the star as active.
                        _orderConfirmation.TemplateName = templateName;
                        _orderService.UpdateOrderConfirmation(_orderConfirmation);
                    }
                    else
                    {
                        // A failed creation reverts the star and clears the name that
                        // CreateTemplateFromOrder already wrote onto the confirmation.
                        IsFavoriteActive = false;
                        _orderConfirmation.TemplateName = null;
                        _orderService.UpdateOrderConfirmation(_orderConfirmation);
                    }

                }
                else
                {
                    IsFavoriteActive = false;
                }
            }
            else
            {
                // Turning the star off asks before deleting. After a yes the star stays off
                // whether or not the delete succeeds, and only the alert text differs.
                bool delete = await DialogService.ShowConfirmAsync(Resources.Localization.OrderSendConfirmationDoYouWantToDeleteTemplate, Resources.Localization.OrderSendConfirmationTemplateTitle,
                Resources.Localization.Yes, Resources.Localization.No);
                if (delete)
                {
                    var success = await DeleteTemplate(_orderConfirmation.TemplateName);
                    if (success)
                    {
                        // The confirmation no longer names the deleted template, so reopening it
                        // shows the star off.
                        _orderConfirmation.TemplateName = null;
                        _orderService.UpdateOrderConfirmation(_orderConfirmation);
                        await DialogService.ShowAlertAsync(Resources.Localization.OrderSendConfirmationTemplateDeleted, Resources.Localization.OrderSendConfirmationTemplateTitle, Resources.Localization.OK);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(Resources.Localization.OrderSendConfirmationTemplateNotDeleted, Resources.Localization.OrderSendConfirmationTemplateTitle, Resources.Localization.OK);
                    }
                }
                else
                {
                    // Saying no restores the active star, and the template is kept.
                    IsFavoriteActive = true;
                }
            }

        }

        /// <summary>
        /// Writes the name onto the confirmation before the service call because the service builds
        /// the template from the confirmation. The spinner runs for the duration of the call.
        /// </summary>
        private async Task<bool> CreateTemplateFromOrder(string templateName)
        {
            _orderConfirmation.TemplateName = templateName;
            IsSpinning = true;
            ServiceResult<OrderTemplate> result = await _templateService.CreateAsync(_orderConfirmation);
            IsSpinning = false;
            // The failure alert shows when either the flag or a message is set, but the returned
            // result depends only on HasError.
            if(result.HasError || !String.IsNullOrEmpty(result.ErrorMessage))
            {
                await DialogService.ShowAlertAsync(Resources.Localization.TemplateCreationFailed, "", Resources.Localization.OK);
            }
            return !result.HasError;
        }

        /// <summary>
        /// Finds the first template whose Name equals the given name exactly. If none matches, it
        /// returns false without calling the service, and the caller then shows the not-deleted
        /// alert.
        /// </summary>
        private async Task<bool> DeleteTemplate(string templateName)
        {
            IList<OrderTemplate> templates = _templateService.GetAllWithRows();
            OrderTemplate orderTemplate = null;
            foreach (OrderTemplate template in templates)
            {
                if (template.Name == templateName)
                {
                    orderTemplate = template;
                    break;
                }
            }
            if (orderTemplate != null)
            {
                IsSpinning = true;
                ServiceResult<bool> result = await _templateService.DeleteAsync(orderTemplate);
                IsSpinning = false;
                return !result.HasError;
            }
            return false;
        }

        /// <summary>
        /// Replaces every row of the named template with the sent rows, copying only ItemId and
        /// Quantity and linking each row to the template Id, then saves through the service.
        /// </summary>
        private async Task<bool> ModifyTemplate(string templateName)
        {
            IList<OrderTemplate> templates = _templateService.GetAllWithRows();
            OrderTemplate orderTemplate = null;
            foreach (OrderTemplate template in templates)
            {
                if (template.Name == templateName)
                {
                    orderTemplate = template;
                    break;
                }
            }
            // Clearing before re-adding makes the template hold exactly the confirmation rows,
            // with no leftovers from its earlier contents.
            orderTemplate.Rows.Clear();
            foreach (OrderRowConfirmation item in _orderConfirmation.Rows)
            {
                orderTemplate.Rows.Add(new OrderTemplateRow() { ItemId = item.ItemId, OrderTemplateId = orderTemplate.Id, Quantity = item.Quantity });
            }
            IsSpinning = true;
            ServiceResult<bool> result = await _templateService.UpdateAsync(orderTemplate);
            IsSpinning = false;
            return !result.HasError;
        }

        public string StarIconText
        {
            get
            {
                return _starIconText;
            }
            set
            {
                _starIconText = value;
                RaisePropertyChanged(() => StarIconText);
            }
        }

        public Color StatusColor
        {
            get
            {
                return _statusColor;
            }

            set
            {
                _statusColor = value;
                RaisePropertyChanged(() => StatusColor);
            }
        }


        /// <summary>
        /// Both states use the same glyph; only the font family differs, solid when active and
        /// regular when not.
        /// </summary>
        private void ChangeStarFontAndText()
        {
            if (IsFavoriteActive)
            {
                StarFontIos = "FontAwesome5FreeSolid";
                StarFontAndroid = "fa-solid-900.ttf#Font Awesome 5 Free Solid";
                StarIconText = "\uF005";
            }
            else
            {
                StarFontIos = "FontAwesome5FreeRegular";
                StarFontAndroid = "fa-regular-400.ttf#Font Awesome 5 Free Regular";
                StarIconText = "\uF005";
            }
        }

        /// <summary>
        /// Runs fire-and-forget from InitializeAsync and ResendOrderClicked. Everything before the
        /// awaited SendOrder call runs synchronously inside the caller.
        /// </summary>
        private async void StartSendingOrder()
        {
            // Only the date parts are compared. A delivery date of yesterday at 14:00 becomes the
            // current time and is saved before sending, while any time today is left as it is.
            if (_orderToSend.DeliveryDate.Date < DateTime.Now.Date)
            {
                _orderToSend.DeliveryDate = DateTime.Now;
                _orderService.UpdateOrder(_orderToSend);
            }

            // Records the start of each send attempt, including resends, tagged with the local
            // order Id.
            Analytics.TrackEvent("StartSendingOrder", new Dictionary<string, string> { { "orderId", _orderToSend.Id.ToString() } });

            // The order is sent by Id, so the service works from its stored copy, which is why the
            // date change above is saved first.
            ServiceResult<OrderConfirmation> serviceResult = await _orderService.SendOrder(_orderToSend.Id);
            IsSending = false;
            IsSpinning = false;

            // A null result is handled as a failure even when HasError is false.
            if (serviceResult.HasError || serviceResult.Result == null)
            {
                SendingCompletedWithError(serviceResult.ErrorMessage);
            }
            else
            {
                SendingCompletedNoError(serviceResult.Result.Id);
                IsFavoriteVisible = true;
                _orderConfirmation = serviceResult.Result;
                // The failed count comes from the returned confirmation rows, while the sent count
                // in SendingCompletedNoError comes from the local order rows.
                FailedRowsText = Resources.Localization.FailedRowsText + GetWarningOrFailedRows(_orderConfirmation.Rows).ToString();
                // The show-more button appears only when the server returned a message, and
                // ShowMoreClick displays that message in full.
                if (!String.IsNullOrEmpty(serviceResult.Result.Message))
                {
                    ShowMoreVisible = true;
                    SendingMessage = serviceResult.Result.Message;

                }
                else
                {
                    ShowMoreVisible = false;
                }


                // The list is built only when rows came back; otherwise it stays hidden, because
                // IsListVisible is still false.
                if (serviceResult.Result.Rows != null && serviceResult.Result.Rows.Count > 0)
                {
                    SetupListItems(serviceResult.Result.Rows);
                }
            }

        }

        /// <summary>
        /// Shows the stored confirmation message in an alert; this is reachable only after
        /// ShowMoreVisible was set from that same message.
        /// </summary>
        public async void ShowMoreClick()
        {
            await DialogService.ShowAlertAsync(_orderConfirmation.Message, "", Resources.Localization.OK);
        }

        /// <summary>
        /// Before leaving, this offers to update the order's template when the sent rows differ
        /// from it, then always closes the modal page.
        /// </summary>
        public async void OKTapped()
        {
            if (WasTemplateModified())
            {
                var result = await DialogService.ShowConfirmAsync(Resources.Localization.OrderSendConfirmationDoYouWantToModifyTemplate, Resources.Localization.OrderSendConfirmationTemplateTitle,
                Resources.Localization.Yes, Resources.Localization.No);
                if (result)
                {
                    var success = await ModifyTemplate(_orderToSend.TemplateName);
                    if (success)
                    {
                        await DialogService.ShowAlertAsync(Resources.Localization.OrderSendConfirmationTemplateModified, Resources.Localization.OrderSendConfirmationTemplateTitle, Resources.Localization.OK);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(Resources.Localization.OrderSendConfirmationNotModified, Resources.Localization.OrderSendConfirmationTemplateTitle, Resources.Localization.OK);
                    }
                }

            }
            // Navigation waits for any template dialogs to finish, and the message sent afterwards
            // asks the order list to switch to its sent tab.
            await NavigationService.RemoveModalAsyncAndMakeNewDetail<OrderListTabbedPageViewModel>();
            MessagingCenter.Send<object>(this, "ShowSentTab");
        }

        /// <summary>
        /// Returns true when some sent row has no template row with the same ItemId and Quantity.
        /// It returns false when an input is missing or no template has the order's name.
        /// </summary>
        private bool WasTemplateModified()
        {
            if(_orderToSend == null || _orderConfirmation == null || _orderConfirmation.Rows == null || String.IsNullOrEmpty(_orderToSend.TemplateName))
            {
                return false;
            }
            IList<OrderTemplate> templates = _templateService.GetAllWithRows();
            OrderTemplate orderTemplate = null;
            foreach (OrderTemplate template in templates)
            {
                if (template.Name == _orderToSend.TemplateName)
                {
                    orderTemplate = template;
                    break;
                }
            }
            if (orderTemplate == null)
            {
                return false;
            }

            // Example: a sent row for item A with quantity 2 against a template holding A with
            // quantity 3 finds no match, so the result is true. A template row with no sent
            // counterpart is not checked.
            foreach (OrderRowConfirmation row in _orderConfirmation.Rows)
            {
                bool found = false;
                foreach (OrderTemplateRow templateRow in orderTemplate.Rows)
                {
                    if(templateRow.ItemId == row.ItemId && templateRow.Quantity == row.Quantity)
                    {
                        found = true;
                    }
                }
                if (found == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the grouped list from scratch, with a warnings group on top only when there are
        /// failed rows and a successful group always present, even if empty.
        /// </summary>
        private void SetupListItems(IList<OrderRowConfirmation> rows)
        {
            ObservableCollection<OrderSendConfirmationGroupViewModel> models = new ObservableCollection<OrderSendConfirmationGroupViewModel>();
            ObservableCollection<OrderSendConfirmationListItemViewModel> successList = new ObservableCollection<OrderSendConfirmationListItemViewModel>();
            ObservableCollection<OrderSendConfirmationListItemViewModel> warningList = new ObservableCollection<OrderSendConfirmationListItemViewModel>();

            foreach (OrderRowConfirmation row in rows)
            {
                // The label is the item description when one exists, otherwise the raw ItemId.
                var itemName = row.Item != null && !String.IsNullOrEmpty(row.Item.Description) ? row.Item.Description : row.ItemId;

                // For a NonExistingItem the label becomes the item's own Id, overriding any
                // description.
                if (row.Item != null && row.Item is NonExistingItem)
                {
                    itemName = row.Item.Id;
                }

                // Guards against a null Id from the NonExistingItem case by falling back to the
                // row's ItemId.
                if (itemName == null)
                {
                    itemName = row.ItemId;
                }

                // Failed rows show the server message as their second line in red; successful rows
                // show the ItemId in green.
                if (row.Error)
                {
                    warningList.Add(new OrderSendConfirmationListItemViewModel() { FirstRow = itemName, SecondRow = row.Message, Quantity = row.Quantity.ToString(), IconColor = Color.Red });
                }
                else
                {
                    successList.Add(new OrderSendConfirmationListItemViewModel() { FirstRow = itemName, SecondRow = row.ItemId, Quantity = row.Quantity.ToString(), IconColor = Color.Green });
                }
            }

            if (warningList.Count > 0)
            {
                models.Add(new OrderSendConfirmationGroupViewModel(Resources.Localization.Warnings, "", warningList));
            }
            models.Add(new OrderSendConfirmationGroupViewModel(Resources.Localization.SuccessfulSent, "", successList));
            ListItems = models;
            IsListVisible = true;
        }

        /// <summary>
        /// Counts rows whose Error flag is set; with three rows of which one failed, the result is
        /// 1.
        /// </summary>
        private int GetWarningOrFailedRows(IList<OrderRowConfirmation> rows)
        {
            int result = 0;
            // A null row list counts no rows, as the ordered count does.
            if (rows == null)
                return result;
            foreach (OrderRowConfirmation row in rows)
            {
                if (row.Error)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the page from a stored confirmation without sending anything, so the delivery
        /// date, counts and sent time all come from the confirmation.
        /// </summary>
        private void SetupOrderConfirmation()
        {
            IsSending = false;
            IsSpinning = false;
            var deliveryDateText = Resources.Localization.DeliveryDateText;

            // The delivery date is converted to local time and formatted as year-month-day, for
            // example 2024-03-05.
            DeliveryDateText = deliveryDateText + _orderConfirmation.DeliveryDate.ToLocalTime().Date.ToString("yyyy-MM-dd");
            // A null row list shows an ordered count of "0".
            var sentRows = _orderConfirmation.Rows != null ? _orderConfirmation.Rows.Count.ToString() : "0";
            SentRowsText = Resources.Localization.OrderedItems + sentRows;
            FailedRowsText = Resources.Localization.FailedRowsText + GetWarningOrFailedRows(_orderConfirmation.Rows).ToString();

            ShowMoreVisible = false;
            OrderId = Resources.Localization.OrderId + _orderConfirmation.Id;
            IsOKEnabled = true;

            // The header and colour follow the confirmation's overall Error flag, not the count of
            // failed rows.
            if (!_orderConfirmation.Error)
            {
                StatusColor = Color.Green;
                HeaderText = Resources.Localization.SendingSucceeded;
            }
            else
            {
                StatusColor = Color.Red;
                HeaderText = Resources.Localization.SendingFailed;
            }
            // The sent time is the server confirmation time converted from UTC to local, with
            // minutes precision.
            DateSent = Resources.Localization.DateSent + _orderConfirmation.ConfirmedOnUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm");

            if (_orderConfirmation.Rows != null)
            {
                if (_orderConfirmation.Rows.Count > 0)
                {
                    SetupListItems(_orderConfirmation.Rows);
                }
            }

            IsFavoriteVisible = true;
        }

        /// <summary>
        /// On success the texts come from the local order, and the sent time is the device clock
        /// rather than a server value.
        /// </summary>
        private void SendingCompletedNoError(string orderId)
        {
            var deliveryDateText = Resources.Localization.DeliveryDateText;

            DeliveryDateText = deliveryDateText + _orderToSend.DeliveryDate.ToLocalTime().Date.ToString("yyyy-MM-dd");
            SentRowsText = Resources.Localization.OrderedItems + _orderToSend.Rows.Count.ToString();
            HeaderText = Resources.Localization.SendingSucceeded;

            OrderId = Resources.Localization.OrderId + orderId;
            IsOKEnabled = true;
            StatusColor = Color.Green;
            DateSent = Resources.Localization.DateSent + DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm");


            // Marks the local order as Sent and saves it, which is what moves it out of the unsent
            // orders.
            _orderToSend.Status = OrderStatus.Sent;
            _orderService.UpdateOrder(_orderToSend);
        }

        /// <summary>
        /// The failed send leaves the order status unchanged and shows the service's error text; OK
        /// is enabled so the user can leave or resend.
        /// </summary>
        private void SendingCompletedWithError(string errorDescription)
        {
            StatusColor = Color.Red;
            HeaderText = Resources.Localization.SendingFailed;
            ErrorMessage = errorDescription;
            IsOKEnabled = true;
        }

        /// <summary>
        /// The navigation data decides the mode: an Order is sent immediately, and anything else is
        /// treated as a possible OrderConfirmation.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            _orderToSend = navigationData as Order;
            if (_orderToSend != null)
            {
                HeaderText = Resources.Localization.SendingOrder;
                // Sending starts before the star state is set, but because the send awaits the
                // service, the star is set before any result arrives.
                StartSendingOrder();
                if (String.IsNullOrEmpty(_orderToSend.TemplateName))
                {
                    IsFavoriteActive = false;
                }
                else
                {
                    IsFavoriteActive = true;
                }
            }
            else
            {
                // If the data is neither an Order nor an OrderConfirmation, the star is set
                // inactive and the page keeps its initial sending state.
                _orderConfirmation = (navigationData as OrderConfirmation);
                if (_orderConfirmation == null || String.IsNullOrEmpty(_orderConfirmation.TemplateName))
                {
                    IsFavoriteActive = false;
                }
                else
                {
                    IsFavoriteActive = true;
                }
                if (_orderConfirmation != null)
                {
                    SetupOrderConfirmation();
                }
            }

            // Returns an already completed task; a send started above keeps running after this
            // returns.
            return Task.FromResult(true);
        }
    }
}
