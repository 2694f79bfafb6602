/*
 * Carries one search text value as a settable property.
 */
namespace Evberel.ChannelPortal.Client.Shared.Models;
public class SearchInput
{
    public string Text { get; set; }
}
