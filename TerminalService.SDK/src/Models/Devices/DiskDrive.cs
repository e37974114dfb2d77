/*
 * Holds disk details, with Size and Partitions kept as strings and not numbers. GetAttrValueOrName
 * yields "DiskDrive" for the class and the property names for its members.
 */
using TerminalService.SDK.Attributes;
using TerminalService.SDK.Extensions;

namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Информация о жестком диске.
	/// </summary>
	[Win32Value("DiskDrive")]
	public class DiskDrive : BaseDeviceData
	{
		public string Partitions { get; set; }
		public string DeviceID { get; set; }
		public string Model { get; set; }
		public string Size { get; set; }
		public string Caption { get; set; }
		public string SerialNumber { get; set; }
	}
}
