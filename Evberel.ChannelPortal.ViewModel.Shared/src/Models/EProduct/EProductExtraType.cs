/*
 * Lists the two input kinds an extra accepts: quantity or decimal.
 */
using System.Text.Json.Serialization;

namespace Evberel.ChannelPortal.ViewModel.Shared.Models.EProduct
{
    public enum EProductExtraType
    {
        QuantityInput,
        DecimalInput
    }
}
