/*
 * The sent tab of orders and of inventories: the confirmations of the history, newest first,
 * loaded at the start and again when a send has finished ("ShowSentTab"). Tapping one sends the
 * selected message with the view model as its sender type, and the button sends the message of
 * the other tab's button.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;

namespace OrderCentral.Xamarin.ViewModels
{
    internal abstract class SentTabbedPageViewModelBase<TViewModel, TItem> : ViewModelBase
        where TViewModel : SentTabbedPageViewModelBase<TViewModel, TItem>
        where TItem : class
    {
        private readonly string _selectedMessage;
        private readonly Func<IEnumerable<TItem>> _history;
        private ObservableCollection<TItem> _listItems;

        protected SentTabbedPageViewModelBase(string buttonMessage, string selectedMessage, Func<IEnumerable<TItem>> history)
        {
            _selectedMessage = selectedMessage;
            _history = history;
            IconizedButtonTapped = new Command(() => MessagingCenter.Send<object>(this, buttonMessage));
            MessagingCenter.Subscribe<object>(this, "ShowSentTab", sender => LoadHistory());
            LoadHistory();
        }

        public ICommand IconizedButtonTapped { get; }

        public string Text => Localization.CreateNew;

        public string Icon => "\uF055";

        public Color ButtonColor => (Color)Application.Current.Resources["Blue"];

        public ObservableCollection<TItem> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public TItem SelectedItem
        {
            get => null;
            set
            {
                if (value != null)
                {
                    MessagingCenter.Send<TViewModel, TItem>((TViewModel)this, _selectedMessage, value);
                    RaisePropertyChanged(() => SelectedItem);
                }
            }
        }

        private void LoadHistory()
        {
            ListItems = new ObservableCollection<TItem>(_history());
        }
    }
}
