/*
 * Holds the settings a terminal component uses to reach its server: its address, terminal id,
 * component key and token, and optional attributes.
 */
using System;
using System.Collections.Generic;

namespace TerminalService.SDK.Interfaces
{
    public interface ITerminalServiceConfiguration
    {
        string Server { get; set; }
        Guid TerminalId { get; set; }

        string ComponentKey { get; set; }

        Dictionary<string, object>? Attributes { get; set; }

        string ComponentToken { get; set; }

        bool UseDefaultAttributes { get; set; }
    }
}
