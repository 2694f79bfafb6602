/*
 * Carries the same editable details as TradingEntityUpdateInfo, plus the id of the entity to
 * update.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityUpdateRequest
    {
        public string TradingEntityId { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string AdditionalEmails { get; set; }
    }
}
