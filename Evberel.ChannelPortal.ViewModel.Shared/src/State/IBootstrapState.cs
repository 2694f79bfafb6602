using System.Threading.Tasks;
using TraderX.Core.Shared.Client.StateManagement;
using Evberel.ChannelPortal.ViewModel.Shared.Models;

namespace Evberel.ChannelPortal.ViewModel.Shared.State;

public interface IBootstrapState
{
    State<BootstrapInfo> Bootstrap { get; set; }
    /// <summary>
    /// Set when this session arrived straight from a login.
    /// </summary>
    bool CameFromLogin { get; set; }
    /// <summary>
    /// Used to signify when authentication is ready to go in this session and thus when it's safe to make authenticated
    /// calls to the API. Set to null at start of login and during session requests, and set to completed once it's done.
    /// This allows us to use await on this taskCompletionSource to wait around while authentication is getting sorted out
    /// and when it's complete we can get on with making our calls.
    /// </summary>
    TaskCompletionSource AuthReady { get; set; }
    /// <summary>
    /// Init fills in the startup state, and calls that need authentication should await AuthReady
    /// rather than assume Init has already finished.
    /// </summary>
    Task Init();
}
