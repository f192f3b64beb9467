/*
 * The side menu of the root page: the home entries that the user's roles (the active modules)
 * allow, and the settings entries. The home entries are rebuilt when "UserRolesFetched" arrives,
 * and when messages are fetched or read ("MessagesPulled", "MessagesFetched"), so that the
 * Deliveries and Messages entries show their unread counts.
 */
using System.Collections.Generic;
using OrderCentral.Xamarin.Resources;
using OrderCentral.Xamarin.Services.Abstractions;
using OrderCentral.Xamarin.Services.Implementations;
using OrderCentral.Xamarin.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace OrderCentral.Xamarin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootPageMaster : ContentPage
    {
        /// <summary>
        /// The settings list is filled once in the constructor. The home list is rebuilt by
        /// ShowRoles, first with the module service's current roles and later from the messaging
        /// handlers. The two list properties hand the XAML lists to the page that owns this menu.
        /// </summary>
        public ListView ListView => MenuItemsList;

        public ListView SettingsList => SettingsItemsList;

        /// <summary>
        /// The last role mask shown, reused when only the unread counts change.
        /// </summary>
        int _roles;

        public RootPageMaster()
        {
            InitializeComponent();
            SettingsItemsList.ItemsSource = new List<SettingsMenuItem>
            {
                new SettingsMenuItem { ID = (int)SettingsPageEnum.Settings, Title = Localization.Settings },
                new SettingsMenuItem { ID = (int)SettingsPageEnum.Update, Title = Localization.Update }
            };
            ShowRoles(ViewModelLocator.Resolve<IModuleService>().GetUserRoles());
            // Each handler rebuilds the list inside Device.BeginInvokeOnMainThread, so ItemsSource
            // is set on the UI thread whichever thread sent the message.
            MessagingCenter.Subscribe<object, int>(this, "UserRolesFetched", (sender, roles) => Device.BeginInvokeOnMainThread(() => ShowRoles(roles)));
            MessagingCenter.Subscribe<object>(this, "MessagesFetched", (sender) => Device.BeginInvokeOnMainThread(() => ShowRoles(_roles)));
            MessagingCenter.Subscribe<object>(this, "MessagesPulled", (sender) => Device.BeginInvokeOnMainThread(() => ShowRoles(_roles)));
        }

        void ShowRoles(int roles)
        {
            _roles = roles;
            var items = new List<RootPageMenuItem>();
            // This is a bitwise test: an entry appears when the mask shares any bit with its role.
            void Add(int role, HomeTabEnum tab, string title, int unread = 0)
            {
                if ((roles & role) != 0)
                {
                    // With 3 unread the title reads "Messages (3)". Zero or less leaves the plain
                    // title.
                    items.Add(new RootPageMenuItem { Id = (int)tab, Title = unread > 0 ? $"{title} ({unread})" : title });
                }
            }
            Add(UserRoles.Order, HomeTabEnum.OrderList, Localization.Orders);
            Add(UserRoles.Inventory, HomeTabEnum.Inventory, Localization.Inventory);
            Add(UserRoles.Label, HomeTabEnum.Label, Localization.Labeling);
            // The unread counts are read again on every rebuild, which is why the message events
            // call ShowRoles with the old mask.
            Add(UserRoles.Deliveries, HomeTabEnum.Delivery, Localization.Deliveries, ViewModelLocator.Resolve<IDeliveryMessageService>().GetNumberOfUnreadMessages());
            Add(UserRoles.Messages, HomeTabEnum.Message, Localization.Messages, ViewModelLocator.Resolve<IMessageService>().GetNumberOfUnreadMessages());
            // A new List replaces ItemsSource, because a List raises no change events that the
            // ListView could follow.
            MenuItemsList.ItemsSource = items;
        }
    }
}
