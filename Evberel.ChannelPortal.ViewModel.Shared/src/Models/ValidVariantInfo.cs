/*
 * A variant's id and name.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class ValidVariantInfo
    {
        public int VariantId { get; set; }
        public string VariantName { get; set; }
    }
}
