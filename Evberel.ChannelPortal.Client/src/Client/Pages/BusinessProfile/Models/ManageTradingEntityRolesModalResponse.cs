namespace Evberel.ChannelPortal.Client.Pages.BusinessProfile.Models;

/// <summary>
/// The roles and admin flag chosen in ManageTradingEntityRolesModal.
/// </summary>
public class ManageTradingEntityRolesModalResponse
{
    public List<string> RoleIds { get; set; } = new();
    public bool IsAdmin { get; set; }
}
