/*
 * Holds terminal and plugin ids plus a timestamp for a ping message.
 */
using System;

namespace Plugin.App.Models.MQModel
{
    public class Ping
    {
        public Guid TerminalId { get; set; }
        public Guid PluginId { get; set; }
        public DateTimeOffset TimeMsg { get; set; }
    }

}
