/*
 * Sends one label order as soon as the page is initialized and turns the outcome into the
 * confirmation screen's texts, icon and button state. InitializeAsync stores the LabelOrder it
 * receives and starts StartSendingOrder without awaiting it, so the page first shows the sending
 * defaults. When the label service answers, SendingCompletedNoError or SendingCompletedWithError
 * fills the bound properties and enables the OK button. The success path also marks the order Sent
 * and saves it, and OKTapped then leaves the modal for the label list.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Domain.Models.Label;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Domain.Models.Order;

namespace OrderCentral.Xamarin.ViewModels
{
    class LabelSendConfirmationPageViewModel : ViewModelBase
    {
        #region Private Props
        private LabelOrder _orderToSend;
        private ILabelService _labelService;

        private string _deliveryDateText;
        private bool _isOKEnabled;
        private string _errorMessage;
        private string _orderId;
        private string _statusIconText;
        private Color _statusIconColor;
        private string _dateSent;
        #endregion

        #region UC Props
        /// <summary>
        /// These defaults show while the send is running: the sending flag is on, the button is
        /// gray, and the text and header are OK and sending-order. The result handlers replace
        /// them.
        /// </summary>
        private bool _isSending = true;
        private Color _buttonColor = (Color) Application.Current.Resources["DarkGray"];
        private string _icon = "\uF058";
        private string _text = Resources.Localization.OK;
        private string _headerText = Resources.Localization.SendingOrder;
        private string _sentRowsText = "";

        public ICommand IconizedButtonTapped { get; private set; }

        #endregion

        #region ctor and init
        /// <summary>
        /// The constructor only stores the service and wires the OK command; sending starts from
        /// InitializeAsync.
        /// </summary>
        public LabelSendConfirmationPageViewModel(ILabelService labelService)
        {
            _labelService = labelService;
            IconizedButtonTapped = new Command(OKTapped);
        }

        #endregion

        #region Public Props
        public bool IsSending
        {
            get => _isSending;
            set
            {
                _isSending = value;
                RaisePropertyChanged(() => IsSending);
            }
        }

        public Color ButtonColor
        {
            get => _buttonColor;
            set
            {
                _buttonColor = value;
                RaisePropertyChanged(() => ButtonColor);
            }
        }

        public string Icon
        {
            get => _icon;
            set
            {
                _icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                RaisePropertyChanged(() => Text);
            }
        }

        public string DeliveryDateText
        {
            get => _deliveryDateText;
            set
            {
                _deliveryDateText = value;
                RaisePropertyChanged(() => DeliveryDateText);
            }
        }

        public string HeaderText
        {
            get => _headerText;
            set
            {
                _headerText = value;
                RaisePropertyChanged(() => HeaderText);
            }
        }

        public string SentRowsText
        {
            get => _sentRowsText;
            set
            {
                _sentRowsText = value;
                RaisePropertyChanged(() => SentRowsText);
            }
        }

        /// <summary>
        /// Setting this to any value also switches ButtonColor to the Blue resource, so both result
        /// handlers turn the button from gray to blue when they enable it.
        /// </summary>
        public bool IsOKEnabled
        {
            get => _isOKEnabled;
            set
            {
                _isOKEnabled = value;
                ButtonColor = (Color)Application.Current.Resources["Blue"];
                RaisePropertyChanged(() => IsOKEnabled);
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public string OrderId
        {
            get => _orderId;
            set
            {
                _orderId = value;
                RaisePropertyChanged(() => OrderId);
            }
        }

        public string StatusIconText
        {
            get => _statusIconText;
            set
            {
                _statusIconText = value;
                RaisePropertyChanged(() => StatusIconText);
            }
        }

        public Color StatusIconColor
        {
            get => _statusIconColor;
            set
            {
                _statusIconColor = value;
                RaisePropertyChanged(() => StatusIconColor);
            }
        }

        public string DateSent
        {
            get => _dateSent;
            set
            {
                _dateSent = value;
                RaisePropertyChanged(() => DateSent);
            }
        }

        #endregion

        #region Sending Logic

        /// <summary>
        /// This runs as async void, so InitializeAsync returns before the send finishes. IsSending
        /// goes false before either outcome is shown.
        /// </summary>
        private async void StartSendingOrder()
        {
            var result = await _labelService.SendLabelOrder(_orderToSend.Id);
            IsSending = false;

            // A response counts as failed if it reports an error or carries no Result. Only this
            // path shows the service's ErrorMessage.
            if (result.HasError || result.Result == null)
            {
                SendingCompletedWithError(result.ErrorMessage);
            }
            else
            {
                SendingCompletedNoError("NO_ID");
            }
        }
        #endregion

        #region On Tap

        /// <summary>
        /// Bound through IconizedButtonTapped, it asks the navigation service to remove the modal
        /// and make LabelListPageViewModel the new detail.
        /// </summary>
        public async void OKTapped()
        {

            await NavigationService.RemoveModalAsyncAndMakeNewDetail<LabelListPageViewModel>();

        }
        #endregion

        #region Order actions

        /// <summary>
        /// The success texts come from the sent order: the delivery date in local time, the row
        /// count (an order with 3 rows gives the OrderedItems text followed by 3), the orderId
        /// argument after the LabelId text, and the send time from the device clock. Only after the
        /// display is set is the local order marked Sent and written back through UpdateLabelOrder.
        /// </summary>
        private void SendingCompletedNoError(string orderId)
        {
            DeliveryDateText = Resources.Localization.LabelingDateSending + _orderToSend.DeliveryDate.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            SentRowsText = Resources.Localization.OrderedItems + _orderToSend.Rows.Count;
            HeaderText = Resources.Localization.SendingSucceeded;
            OrderId = Resources.Localization.LabelId + orderId;
            IsOKEnabled = true;
            StatusIconColor = Color.Green;
            StatusIconText = "\uF058";
            DateSent = Resources.Localization.DateSent + DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            _orderToSend.Status = OrderStatus.Sent;
            _labelService.UpdateLabelOrder(_orderToSend);

        }

        /// <summary>
        /// On failure the order's status is left as it was and only the error text is shown. OK is
        /// still enabled so the user can leave the page.
        /// </summary>
        private void SendingCompletedWithError(string errorDescription)
        {
            StatusIconColor = Color.Red;
            StatusIconText = "\uF06A";
            HeaderText = Resources.Localization.SendingFailed;
            ErrorMessage = errorDescription;
            IsOKEnabled = true;
        }

        #endregion

        #region Navigation
        /// <summary>
        /// navigationData is expected to be a LabelOrder, since the send reads its Id. The returned
        /// task is already complete while the send goes on.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            _orderToSend = navigationData as LabelOrder;

            StartSendingOrder();

            return Task.FromResult(true);
        }
        #endregion
    }
}
