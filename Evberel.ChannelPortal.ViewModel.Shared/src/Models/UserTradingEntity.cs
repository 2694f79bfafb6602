/*
 * The trading entity a user belongs to, with its id, name, and seller and buyer flags.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class UserTradingEntity
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public bool IsSeller { get; set; }

        public bool IsBuyer { get; set; }
    }
}
