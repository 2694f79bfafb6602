/*
 * Pairs a version string with a tracking id, both plain strings.
 */
namespace Evberel.ChannelPortal.ViewModel.Shared.Models
{
    public class DeploymentVersion
    {
        public string Version { get; set; }

        public string TrackingId { get; set; }
    }
}
