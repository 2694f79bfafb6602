namespace Evberel.ChannelPortal.ViewModel.Shared.Enums;

/// <summary>
/// Named by an alias in the footer, which uses no icon yet, so it has no members.
/// </summary>
public enum Icons
{
}
