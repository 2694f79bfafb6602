// Stand-in for the maker's framework (TraderX.Core), which can't be had: who the bearer token belongs to.
namespace TraderX.Core.UserAuthenticationModule.Shared.Models;

public class AuthenticationResult
{
    public string UserId { get; set; }
    public string DisplayName { get; set; }
    public List<string> Permissions { get; set; } = new();
}
