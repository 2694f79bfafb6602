// Stand-in for the maker's framework (TraderX.Core), which can't be had: the framework's client modules.
// Their services are registered by AddTraderPublicEssentials; the ContentManagement module's assembly
// carries the page at "/".
using TraderX.Core.Shared.ClientModuleConfiguration;

namespace TraderX.Core.AuthenticationModule.Client
{
    public class AuthenticationClientConfigureModule : IClientConfigureModule
    {
        public void Configure(ClientConfigurationBuilder builder) { }
        public string ModuleName => "Authentication";
        public string ShortDescription => "Signed-in user and permissions.";
    }
}

namespace TraderX.Core.AuthenticationModule.Client.Local
{
    public class LocalAuthenticationClientConfigureModule : IClientConfigureModule
    {
        public void Configure(ClientConfigurationBuilder builder) { }
        public string ModuleName => "Local Authentication";
        public string ShortDescription => "E-mail and password sign-in.";
    }
}

namespace TraderX.Core.ContentManagement.Client
{
    public class ContentManagementConfigureModule : IClientConfigureModule
    {
        public void Configure(ClientConfigurationBuilder builder) { }
        public string ModuleName => "Content Management";
        public string ShortDescription => "Pages built from layout components.";
    }
}
