/*
 * Holds BIOS details as plain strings. GetAttrValueOrName yields "BIOS" for this class, and each
 * property's own name for its members, because no property carries Win32Value.
 */
using TerminalService.SDK.Attributes;
using TerminalService.SDK.Extensions;

namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Информация о основных настройках.
	/// </summary>
	[Win32Value("BIOS")]
	public class Bios : BaseDeviceData
	{
		public string SMBIOSBIOSVersion { get; set; }
		public string Manufacturer { get; set; }
		public string Name { get; set; }
		public string SerialNumber { get; set; }
		public string Version { get; set; }
	}
}
