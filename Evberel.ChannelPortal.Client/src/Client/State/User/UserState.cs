using Evberel.ChannelPortal.Client.State.Pattern;

namespace Evberel.ChannelPortal.Client.State.User;

/// <summary>
/// The signed-in user's store; UserService replaces it with copies made by <c>with</c>.
/// </summary>
public record UserState : IStore
{
    public StoreState StoreState { get; init; }
    public string Email { get; init; } = "";
    public string DisplayName { get; init; } = "";
    public string UserId { get; init; }
    public string Token { get; init; }
    public bool IsLoggedIn { get; init; }
    public bool IsAdmin { get; init; }
    public ActingTradingEntityInfo? ActingTradingEntity { get; init; }
    public List<string> Permissions { get; init; } = new();
}
