/*
 * Drives the slide-out menu of the root master-detail page. Two selection handlers turn a tapped
 * menu item into a navigation request through a service resolved from the view-model locator, then
 * close the menu and clear the selection so the same entry can be tapped again. While the page is
 * showing, a messaging subscription lets any sender open the menu. The handlers are attached once
 * in the constructor, after the XAML has been loaded.
 */
using System;
using OrderCentral.Xamarin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OrderCentral.Xamarin.CustomViews;
using FFImageLoading.Forms;
using Acr.UserDialogs;
using OrderCentral.Xamarin.ViewModels.Base;
using OrderCentral.Xamarin.Services.NavigationService;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPage : MasterDetailPage
    {
        
        public RootPage()
        {
            // This must run before the hookups below, because it creates MasterPage; reading its
            // lists earlier would throw a NullReferenceException.
            InitializeComponent();

            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            MasterPage.SettingsList.ItemSelected += SettingsItemSelected;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Any object that publishes PresentMasterMenu opens the menu. The sender is ignored.
            MessagingCenter.Subscribe<object>(this, "PresentMasterMenu", (sender) =>
            {
                IsPresented = true;
            });
            // A new login brings the full update of the local data.
            MessagingCenter.Subscribe<object, bool>(this, "UserHasLoggedIn", (sender, useItemImages) =>
                ViewModelLocator.Resolve<INavigationService>().NavigateToAsync<UpdatePageViewModel>(true));
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // OnAppearing subscribes again, so each message has one handler while the page shows.
            MessagingCenter.Unsubscribe<object>(this, "PresentMasterMenu");
            MessagingCenter.Unsubscribe<object, bool>(this, "UserHasLoggedIn");
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as RootPageMenuItem;
            // Clearing the selection raises ItemSelected again with a null item, which arrives
            // here and only returns.
            if (item == null)
            {
                MasterPage.ListView.SelectedItem = null;
                return;
            }
            // Ids are compared against HomeTabEnum values. An Id that matches none still closes
            // the menu and clears the selection below.
            if (item.Id == (int)HomeTabEnum.OrderList)
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<OrderListTabbedPageViewModel>(true);
            }
            else if (item.Id == (int)HomeTabEnum.Inventory)
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<InventoryRootTabbedPageViewModel>(true);
            }
            else if (item.Id == (int)HomeTabEnum.Label)
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<LabelListPageViewModel>(true);
            }
            else if (item.Id == (int)HomeTabEnum.Delivery)
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<DeliveryPageViewModel>(true);
            }
            else if (item.Id == (int)HomeTabEnum.Message)
            {
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<MessageListTabbedPageViewModel>(true);
            }
            // This runs for every non-null item, so the menu closes and the same entry can be
            // selected again later.
            IsPresented = false;
            MasterPage.ListView.SelectedItem = null;
        }

        void SettingsItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as SettingsMenuItem;
            if (item == null)
            {
                MasterPage.SettingsList.SelectedItem = null;
                return;
            }
            // Unlike the main list, an ID that matches neither case leaves the selection set and
            // the menu open.
            if (item.ID == (int)SettingsPageEnum.Settings)
            {
                MasterPage.SettingsList.SelectedItem = null;
                IsPresented = false;
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<SettingsPageViewModel>(true);
            }
            else if (item.ID == (int)SettingsPageEnum.Update)
            {
                MasterPage.SettingsList.SelectedItem = null;
                IsPresented = false;
                var navigationService = ViewModelLocator.Resolve<INavigationService>();
                navigationService.NavigateToAsync<UpdatePageViewModel>(true);
            }
        }
    }
}
