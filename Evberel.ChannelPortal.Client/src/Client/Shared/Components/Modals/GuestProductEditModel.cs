namespace Evberel.ChannelPortal.Client.Shared.Components.Modals;

/// <summary>
/// One guest's row in AddProductToGuestsModal: the chosen variant, its price and limits, and the
/// quantity.
/// </summary>
public class GuestProductEditModel
{
    public Guid GuestReference { get; set; }
    public string GuestName { get; set; }
    public int Quantity { get; set; }
    public string ProductName { get; set; }
    public int EProductId { get; set; }
    public int? VariantId { get; set; }
    public int CoreProductId { get; set; }
    public decimal UnitPrice { get; set; }
    public string AgeRange { get; set; }
    public bool RequiresReservations { get; set; }
    public int MinimumPurchaseQuantity { get; set; }
    public int MaximumPurchaseQuantity { get; set; }
}
