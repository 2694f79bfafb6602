namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    /// <summary>
    /// Held by the basket state, which nothing fills yet, so it has no members.
    /// </summary>
    public class BasketLineValidationInfo
    {
    }
}
