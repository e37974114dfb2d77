/*
 * Holds fixed identifiers and settings: the license id used by EntryPoint's attribute, the
 * component name used by the terminal service, and the release version and type that FrontPlugin
 * reports as an attribute.
 */
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services;

public sealed class GeneralConstantsService : IGeneralConstantsService
{
    public const int PluginLicense = 21016318;
    public const string PluginName = "iiko-Mini-Call-Center-V8";
    public const string PluginId = "708C9DAD-F769-4E6D-8B4D-5557D5E1D326";

    public const string CausePostponementOfDeliveryTime = "Перенос времени выдачи/доставки";
    
    public const string Version = "0.2.3.0";
    public int PluginLicenseModuleId => PluginLicense;
    public string IikoUserPin => "<iiko-user-pin>";
    public string AppMetricaToken { get; }
    public string SentryDsn => "https://<sentry-key>@sentry.example/29";
    public string ElkUrl => "https://elk.example";
    public string ProjectName => "iiko-mini-call-center-v8";
    /// <summary>
    /// Mirrors the Version constant, so a single edit changes both.
    /// </summary>
    public string ReleaseVersion => Version;
    public string ReleaseType => "dev";
}
