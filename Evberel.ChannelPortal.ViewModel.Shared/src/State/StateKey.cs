/*
 * Gathers string keys for state, each set to its own name, so Cart and PaymentCart stay distinct
 * keys with no overlap.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.State;

public static class StateKey
{
    public const string Bootstrap = "Bootstrap";
    public const string EProduct = "EProduct";
    public const string CheckoutResponse = "CheckoutResponse";
    public const string ProfileInfo = "ProfileInfo";
    public const string Cart = "Cart";
    public const string PaymentCart = "PaymentCart";
    public const string StoredValueTransactions = "StoredValueTransactions";
}
