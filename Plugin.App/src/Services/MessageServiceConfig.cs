/*
 * Provides PluginExtensionConfig through the SDK's base configuration service. It names the base
 * and working XML config files and supplies a default object holding only the web server setting.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services;

public class MessageServiceConfig : BaseConfigurationService<PluginExtensionConfig>
{
    public MessageServiceConfig(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        : base(integrationService, appCache, logger)
    {
    }
    
    protected override PluginExtensionConfig GetDefaultConfig()
    {
        return new PluginExtensionConfig()
        {
            IikoWebServer = "<iiko-web-server-config>",
        };
    }
    
    protected override string BaseConfigFileName { get; } = "base.mcc_IikoWeb.config.xml";
    protected override string ConfigFileName { get; } = "mcc_IikoWeb.config.xml";
}
