using Evberel.ChannelPortal.ViewModel.Shared.Models;
using Microsoft.Extensions.Configuration;

namespace Evberel.ChannelPortal.ViewModel.Shared.Extensions;

/// <summary>
/// Holds the deployed version read once from configuration and returns that same instance on every
/// call.
/// </summary>
public class DeploymentVersionProvider
{
    private DeploymentVersion _version;

    public DeploymentVersionProvider(IConfiguration configuration)
    {
        _version = new DeploymentVersion();
        // Binds only keys under the "Evberel.Version" section; absent keys leave the object's
        // default values in place.
        configuration.Bind("Evberel.Version", _version);
    }

    public DeploymentVersion GetDeploymentVersion()
    {
        return _version;
    }
}
