/*
 * The editable details of a trading entity: its name, email address and additional emails.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class TradingEntityUpdateInfo
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string AdditionalEmails { get; set; }
    }
}
