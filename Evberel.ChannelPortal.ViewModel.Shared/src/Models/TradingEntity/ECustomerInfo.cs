/*
 * A customer's id, name, external customer id string and active flag.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.TradingEntity
{
    public class ECustomerInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string BusinessCentralCustomerId { get; set; }
        public bool Active { get; set; }
    }
}
