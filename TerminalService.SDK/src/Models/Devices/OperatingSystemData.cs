/*
 * Holds operating system details. GetAttrValueOrName resolves this class to "OperatingSystem" even
 * though the class is named OperatingSystemData.
 */
using TerminalService.SDK.Attributes;

namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Информация об операционной системе.
	/// </summary>
	[Win32Value("OperatingSystem")]
	public class OperatingSystemData : BaseDeviceData
	{
		/// <summary>
		/// The property is named OperatingSystem, but its lookup name is "Caption". The other
		/// attributes repeat their property names, so they resolve as they would without the
		/// attribute.
		/// </summary>
		[Win32Value("Caption")]
		public string OperatingSystem { get; set; }

		[Win32Value("Organization")]
		public string Organization { get; set; }

		[Win32Value("BuildNumber")]
		public string BuildNumber { get; set; }

		[Win32Value("RegisteredUser")]
		public string RegisteredUser { get; set; }

		[Win32Value("SerialNumber")]
		public string SerialNumber { get; set; }

		[Win32Value("Version")]
		public string Version { get; set; }
	}
}
