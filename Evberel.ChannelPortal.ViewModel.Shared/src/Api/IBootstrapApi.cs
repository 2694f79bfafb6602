/*
 * Contract for loading BootstrapInfo; unlike the other API contracts here, the result is not
 * wrapped in Response.
 */
using Evberel.ChannelPortal.ViewModel.Shared.Models;
using System.Threading.Tasks;

namespace Evberel.ChannelPortal.ViewModel.Shared.Api;

public interface IBootstrapApi
{
    Task<BootstrapInfo> GetBootstrap();
}
