/*
 * Holds enclosure details as strings, including LockPresent and SecurityStatus. GetAttrValueOrName
 * yields "SystemEnclosure" for the class and the plain property names for its members.
 */
using TerminalService.SDK.Attributes;
using TerminalService.SDK.Extensions;

namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Информация системного корпуса.
	/// </summary>
	[Win32Value("SystemEnclosure")]
	public class SystemEnclosure : BaseDeviceData
	{
		public string Manufacturer { get; set; }
		public string Model { get; set; }
		public string LockPresent { get; set; }
		public string SerialNumber { get; set; }
		public string SMBIOSAssetTag { get; set; }
		public string SecurityStatus { get; set; }
	}
}
