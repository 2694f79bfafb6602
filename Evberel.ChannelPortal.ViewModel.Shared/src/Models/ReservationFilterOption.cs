/*
 * One selectable option of a ReservationFilter: an id and its display text.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ReservationFilterOption
    {
        public int Id { get; set; }
        public string DisplayText { get; set; }
    }
}
