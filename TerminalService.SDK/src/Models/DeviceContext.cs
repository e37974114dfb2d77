/*
 * Carries one device identifier and holds no logic of its own.
 */
using System;

namespace TerminalService.SDK.Models
{
	public class DeviceContext
	{
		public Guid DeviceId { get; set; }
	}
}
