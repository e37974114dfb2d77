/*
 * Holds system details as strings, with TotalPhysicalMemory kept as text. GetAttrValueOrName
 * yields "ComputerSystem" for the class and the plain property names for its members.
 */
using TerminalService.SDK.Attributes;

namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Информация о системных настройках.
	/// </summary>
	[Win32Value("ComputerSystem")]
	public class ComputerSystem : BaseDeviceData
	{
		public string Domain { get; set; }
		public string Manufacturer { get; set; }
		public string Model { get; set; }
		public string Name { get; set; }
		public string PrimaryOwnerName { get; set; }
		public string TotalPhysicalMemory { get; set; }
	}
}
