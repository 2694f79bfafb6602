/*
 * Exception whose overridden Message always returns the same invalid-trading-entity text.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Exceptions;

public class MissingTradingEntityException : Exception
{
    public MissingTradingEntityException() {}
    
    public override string Message => $"Trading entity invalid for current user.";
}
