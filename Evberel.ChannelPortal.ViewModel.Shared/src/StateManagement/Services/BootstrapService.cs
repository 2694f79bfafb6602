using Evberel.ChannelPortal.ViewModel.Shared.Api;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.State;

namespace Evberel.ChannelPortal.ViewModel.Shared.StateManagement.Services;

/// <summary>
/// Gives the portal's start-up data, fetched from the back end on first use and kept in the
/// bootstrap state, whose Changed event the footer follows.
/// </summary>
public class BootstrapService
{
    public LazyStateWrapper<BootstrapInfo> BootstrapInfoWrapper { get; }

    public BootstrapService(IBootstrapApi bootstrapApi, IBootstrapState bootstrapState)
    {
        BootstrapInfoWrapper = new LazyStateWrapper<BootstrapInfo>(bootstrapState.Bootstrap, bootstrapApi.GetBootstrap);
    }
}
