/*
 * AddTerminalService creates this object and passes it to the caller's delegate before registering
 * the modules, so only what the delegate sets changes. Otherwise TerminalId is Guid.Empty,
 * ComponentKey is empty and Attributes is an empty dictionary.
 */
using System;
using System.Collections.Generic;
using TerminalService.SDK.Interfaces;

namespace TerminalService.SDK.Models
{
	public class TerminalServiceConfiguration : ITerminalServiceConfiguration
	{
		/// <inheritdoc/>
		public string Server { get; set; } = "http://203.0.113.10:5341";

		/// <inheritdoc/>
		public Guid TerminalId { get; set; } = Guid.Empty;

		/// <inheritdoc/>
		public string ComponentKey { get; set; } = string.Empty;

		/// <inheritdoc/>
		public string ComponentToken { get; set; }

		/// <inheritdoc/>
		public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();

		/// <inheritdoc/>
		public bool UseDefaultAttributes { get; set; }
	}
}
