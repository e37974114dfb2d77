namespace Plugin.App.Models
{
    /// <summary>
    /// Plugin settings saved locally and updated by the terminal service.
    /// </summary>
    public class PluginConfiguration
    {
        /// <summary>
        /// Strings naming each order source.
        /// </summary>
        public string YandexEatSource { get; set; }
        public string DeliveryClubSource { get; set; }
        public string OwnDeliverySource { get; set; }
        public string OtherSource { get; set; }

        public bool IsEnableSoundNotification { get; set; }
        public bool IsDebug { get; set; }

        /// <summary>
        /// За сколько MinutesToChangeStatus минут до времени доставки меняет статус на "Передается на доставку"
        /// </summary>
        public int MinutesToChangeStatus { get; set; } = 10;
        /// <summary>
        /// Transfer-time step in minutes for deliveries; defaults to 15.
        /// </summary>
        public int StepTimeTransferDelivery { get; set; } = 15;
        /// <summary>
        /// Transfer-time step in minutes for preorders; defaults to 15.
        /// </summary>
        public int StepTimeTransferPreorder { get; set; } = 15;
    }
}
