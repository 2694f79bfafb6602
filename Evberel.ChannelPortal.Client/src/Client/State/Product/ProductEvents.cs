/*
 * Names product-list events: the list loaded and one product selected.
 */
namespace Evberel.ChannelPortal.Client.State.Product;

public enum ProductEvents
{
    ProductsLoaded,
    ProductSelected
}
