namespace TerminalService.SDK.Models.Devices
{
	/// <summary>
	/// Базовый класс свойств.
	/// </summary>
	public class BaseDeviceData
	{
	}
}
