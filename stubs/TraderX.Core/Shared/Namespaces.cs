// Stand-in for the maker's framework (TraderX.Core), which can't be had: namespaces the tree imports
// but takes nothing from; each holds one internal marker so that it exists.
namespace TraderX.Core.Shared.Client.Interfaces { internal static class NamespaceMarker { } }
namespace TraderX.Core.Shared.Models { internal static class NamespaceMarker { } }
namespace TraderX.Core.Shared.Extensions { internal static class NamespaceMarker { } }
namespace TraderX.Core.Shared.EnumExtensions { internal static class NamespaceMarker { } }
namespace TraderX.Core.Shared.Client.StateManagement.States { internal static class NamespaceMarker { } }
namespace TraderX.Core.Essentials.Shared.Models { internal static class NamespaceMarker { } }
namespace TraderX.Core.Essentials.Extensions { internal static class NamespaceMarker { } }
namespace TraderX.Core.Essentials.Client.Serialization { internal static class NamespaceMarker { } }
namespace TraderX.Core.UserAuthenticationModule.Shared.Models.LogoutModule { internal static class NamespaceMarker { } }
