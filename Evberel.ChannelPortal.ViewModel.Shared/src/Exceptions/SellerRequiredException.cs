/*
 * Exception whose overridden Message always states the entity is no seller.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Exceptions;

public class SellerRequiredException : Exception
{
    public SellerRequiredException() {}
    
    public override string Message => $"Current trading entity is not a seller.";
}
