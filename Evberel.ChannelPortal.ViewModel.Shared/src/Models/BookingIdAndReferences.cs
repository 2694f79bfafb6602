/*
 * Pairs a booking's id with its booking and agent references.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class BookingIdAndReferences
    {
        public string Id { get; set; }
        public string BookingReference { get; set; }
        public string AgentReference { get; set; }
    }
}
