using System;

namespace Plugin.App.Models.MQModel
{
    /// <summary>
    /// Plugin installed on the terminal, sent through the message queue.
    /// </summary>
    public class Plugin
    {
        /// <summary>
        /// Id плагина
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Имя плагина
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Версия+год+месяц
        /// </summary>
        public string Version { get; set; }
    }
}
