/*
 * Pairs terminal and plugin ids with a nullable activation flag, which may stay unset.
 */
using System;

namespace Plugin.App.Models.MQModel
{

    public class Status
    {
        public Guid TerminalId { get; set; }
        public Guid PluginId { get; set; }
        public bool? IsActivated { get; set; }
    }

}
