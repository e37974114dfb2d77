/*
 * Holds processor details as strings, including MaxClockSpeed. GetAttrValueOrName yields
 * "Processor" for the class and the plain property names for its members.
 */
using TerminalService.SDK.Attributes;
using TerminalService.SDK.Extensions;

namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Информация о процессоре.
	/// </summary>
	[Win32Value("Processor")]
	public class Processor : BaseDeviceData
	{
		public string Caption { get; set; }
		public string DeviceID { get; set; }
		public string Manufacturer { get; set; }
		public string MaxClockSpeed { get; set; }
		public string Name { get; set; }
		public string SocketDesignation { get; set; }
	}
}
