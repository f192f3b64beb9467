/*
 * Role values are distinct powers of two, so they combine as bit flags; for example, Order and
 * Label together make 3.
 */
namespace OrderCentral.Xamarin.Services.Implementations
{
    public static class UserRoles
    {
	    public static int NoRole = 0;
	    public static int Order = 1;
	    public static int Label = 2;
	    public static int Inventory = 4;
	    public static int Deliveries = 8;
	    public static int Messages = 16;

    }
}
