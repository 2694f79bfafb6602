/*
 * Holds the target, icon and display name for one navigation link.
 */
namespace Evberel.ChannelPortal.Client.Shared.Models;

public class NavigationLink
{
    public string Href { get; set; }
    public string Icon { get; set; }
    public string Name { get; set; }
}
