/*
 * The entries of the side menu: the home pages (HomeTabEnum) and the settings pages
 * (SettingsPageEnum, shown as SettingsMenuItem).
 */
namespace OrderCentral.Xamarin.Views
{
    public enum HomeTabEnum
    {
        OrderList,
        Inventory,
        Label,
        Delivery,
        Message
    }

    public enum SettingsPageEnum
    {
        Settings,
        Update
    }

    public class RootPageMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
