namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Информация об устройстве.
	/// </summary>
	public class DeviceInformation
	{
		/// <summary>
		/// Информация о процессоре.
		/// </summary>
		public Processor Processor { get; set; }

		/// <summary>
		/// Информация о системном корпусе.
		/// </summary>
		public SystemEnclosure SystemEnclosure { get; set; }

		/// <summary>
		/// Информация о диске.
		/// </summary>
		public DiskDrive DiskDrive { get; set; }

		/// <summary>
		/// Информация о основном BIOS.
		/// </summary>
		public Bios Bios { get; set; }

		/// <summary>
		/// Информация о системных настройках.
		/// </summary>
		public ComputerSystem ComputerSystem { get; set; }

		/// <summary>
		/// Информация об операционной системе.
		/// </summary>
		public OperatingSystemData OperatingSystem { get; set; }
	}
}
