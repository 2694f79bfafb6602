/*
 * Holds bootstrap data, a login flag and an authorization-ready signal as state, restoring the
 * bootstrap data from persisted component state when it is created.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Evberel.ChannelPortal.ViewModel.Shared.State;
using TraderX.Core.Shared.Client.StateManagement;
using TraderX.Core.Shared.Serialization;

namespace Evberel.ChannelPortal.Client.State;

public class BootstrapState : StateContext, IBootstrapState
{
    private readonly PersistentComponentState _persistingState;

    public BootstrapState(
    ISyncLocalStorageService syncLocalStorageService,
    ICookieStorage cookieStorage, PersistentComponentState persistingState
    )
    : base(syncLocalStorageService, cookieStorage)
    {
        _persistingState = persistingState;


        // When an entry under the key "Bootstrap" was persisted, Bootstrap starts with it;
        // otherwise it stays empty until something sets it.
        if (_persistingState.TryTakeFromJson<BootstrapInfo>("Bootstrap", out var restored))
        {
            Bootstrap.SetItem(restored!);
        }
    }

    public bool CameFromLogin { get; set; } = false;

    public State<BootstrapInfo> Bootstrap { get; set; } = new State<BootstrapInfo>();
    public TaskCompletionSource AuthReady { get; set; } = new TaskCompletionSource();

    /// <summary>
    /// Does no work, so awaiting it, as App does, has no effect.
    /// </summary>
    public Task Init()
    {
        return Task.CompletedTask;
    }

}
