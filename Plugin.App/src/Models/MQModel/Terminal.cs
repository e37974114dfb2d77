using System;

namespace Plugin.App.Models.MQModel
{
    /// <summary>
    /// Terminal sent to the "Terminals" exchange when it stops.
    /// </summary>
    public class Terminal
    {
        /// <summary>
        /// Id терминала IIKO
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Имя терминала
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Описание терминала
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Состояние терминала (включен/выключен)
        /// </summary>
        public bool? IsStarted { get; set; }

        /// <summary>
        /// Организация привязки терминала
        /// </summary>
        public Organization Organization { get; set; }

        /// <summary>
        /// Установленный плагин в терминал
        /// </summary>
        public Plugin Plugin { get; set; }
    }
}
