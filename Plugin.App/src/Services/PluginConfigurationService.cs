/*
 * Supplies BaseConfigurationService with this plug-in's defaults (a new PluginConfiguration) and
 * its two config file names, and passes the integration service, cache and logger straight to the
 * base constructor.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services;

public class PluginConfigurationService : BaseConfigurationService<PluginConfiguration>
{
    public PluginConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        : base(integrationService, appCache, logger)
    {
    }

    protected override PluginConfiguration GetDefaultConfig()
    {
        return new PluginConfiguration();
    }

    protected override string BaseConfigFileName { get; } = "base.mcc.config.xml";
    protected override string ConfigFileName { get; } = "mcc.config.xml";
}
