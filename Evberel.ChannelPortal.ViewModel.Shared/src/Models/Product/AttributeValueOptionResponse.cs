/*
 * An attribute value option: its id and value.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models.Product
{
    public class AttributeValueOptionResponse
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
