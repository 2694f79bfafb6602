/*
 * Builds and parses tab keys of the form "productId,index"; GetTabKey(42) gives "42,0", and
 * ParseTabKey reverses it.
 */
namespace Evberel.ChannelPortal.Client.Pages.Reservations;

public static class ReservationsHelper
{
    public static string GetTabKey(int coreProductId, int index = 0)
    {
        return $"{coreProductId},{index}";
    }

    public static (int coreProductId, int index) ParseTabKey(string tabKey)
    {
        var keyParts = tabKey.Split(",");

        return (int.Parse(keyParts[0]), int.Parse(keyParts[1]));
    }
}
