/*
 * Holds one setting, a flag that turns sound notifications on or off.
 */
namespace Plugin.App.Models.MQModel
{
    public class Configuration
    {
        public bool IsEnableSoundNotification { get; set; }
    }
}
