/*
 * The sent tab: the order confirmations of the history, newest first, each green when the
 * server took it and red when it reported an error, loaded at the start and again when a
 * send has finished ("ShowSentTab"). Tapping one sends "SentOrderSelected", which
 * the tabbed page answers by showing the confirmation; the button creates a new order as the
 * other tab's button does.
 */
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal class SentOrdersTabbedPageViewModel : ViewModelBase
    {
        private readonly IOrderService _orderService;
        private ObservableCollection<SentOrderListItem> _listItems;

        public SentOrdersTabbedPageViewModel(IOrderService orderService)
        {
            _orderService = orderService;
            IconizedButtonTapped = new Command(() => MessagingCenter.Send<object>(this, "SingleTabPageOrderButtonTapped"));
            MessagingCenter.Subscribe<object>(this, "ShowSentTab", sender => LoadHistory());
            LoadHistory();
        }

        public ICommand IconizedButtonTapped { get; }

        public string Text => Localization.CreateNew;

        public string Icon => "\uF055";

        public Color ButtonColor => (Color)Application.Current.Resources["Blue"];

        public ObservableCollection<SentOrderListItem> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public SentOrderListItem SelectedItem
        {
            get => null;
            set
            {
                if (value != null)
                {
                    MessagingCenter.Send<SentOrdersTabbedPageViewModel, SentOrderListItem>(this, "SentOrderSelected", value);
                    RaisePropertyChanged(() => SelectedItem);
                }
            }
        }

        private void LoadHistory()
        {
            ListItems = new ObservableCollection<SentOrderListItem>(_orderService.GetHistory().Select(c => new SentOrderListItem
            {
                Title = string.IsNullOrEmpty(c.TemplateName) ? c.ConfirmedOnUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm") : c.TemplateName + "\n" + c.ConfirmedOnUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm"),
                NumberOfRows = c.Rows?.Count ?? 0,
                StatusColor = c.Error ? Color.Red : Color.Green,
                Parent = c
            }));
        }
    }
}
