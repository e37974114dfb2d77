namespace Plugin.App.Models
{
    /// <summary>
    /// Конфигурация расширения плагина
    /// </summary>
    public class PluginExtensionConfig
    {
        /// <summary>
        /// Address of the web server used by the extension.
        /// </summary>
        public string IikoWebServer { get; set; }
    }
}
