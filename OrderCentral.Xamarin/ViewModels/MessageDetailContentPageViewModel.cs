/*
 * Fills the message detail card with the title, text and date of the row chosen in a message list,
 * which arrives as a "MessageRowSelected" message carrying a MessageListItem. The subscription is
 * made in the constructor and again on each appearing, and dropped on disappearing. Closing the
 * card broadcasts two messages so that MessageTemplatePageViewModel can clear its selection and
 * the dialog can be hidden.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Common.Diagnostics;

namespace OrderCentral.Xamarin.ViewModels
{
    class MessageDetailContentPageViewModel : ViewModelBase
    {
        public ICommand CloseDetailCommand { get; private set; }
        string _date = "";
        string _title = "";
        string _text = "";
        public string Date { get => _date; set { _date = value; RaisePropertyChanged(() => Date); } }
        public string Title { get => _title; set { _title = value; RaisePropertyChanged(() => Title); } }
        public string Text { get => _text; set { _text = value; RaisePropertyChanged(() => Text); } }

        public MessageDetailContentPageViewModel()
        {
            CloseDetailCommand = new Command(CloseDetailWindow);
          
          SubscribeForMessages();
        }

        private void SubscribeForMessages()
        {
            // Unsubscribing first keeps a single handler when this runs from both the constructor
            // and OnPageAppearing, so a row is never applied twice.
            MessagingCenter.Unsubscribe<object, MessageListItem>(this, "MessageRowSelected");
            MessagingCenter.Subscribe<object, MessageListItem>(this, "MessageRowSelected", (sender, arg) =>
            {
                // A null payload is ignored and the card keeps its previous contents.
                if (arg == null) { return; }
                SetItem(arg);
            });
        }

        public void SetItem(MessageListItem item)
        {
            Title = item.Title;
            Text = item.Text;
            Date = item.Date;
        }

        private void CloseDetailWindow()
        {
            // ItemDetailCardWasClosed makes the message list clear its selection and rebuild;
            // HideProductDetailDialog asks for the dialog to be hidden.
            MessagingCenter.Send<object>(this, "ItemDetailCardWasClosed");
            MessagingCenter.Send<object>(this, "HideProductDetailDialog");

        }

        public override void OnPageAppearing()
        {
            base.OnPageAppearing();
            SubscribeForMessages();

        }

        public override void OnPageDisappearing()
        {
            base.OnPageDisappearing();
            MessagingCenter.Unsubscribe<object, MessageListItem>(this, "MessageRowSelected");
        }
    }
}
