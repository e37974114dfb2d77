namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Ответ местоположения.
	/// </summary>
	public class LocationResponse
	{
		/// <summary>
		/// Статус запроса.
		/// </summary>
		public string Status { get; set; }

		/// <summary>
		/// Широта.
		/// </summary>
		public double Lat { get; set; }

		/// <summary>
		/// Долгота.
		/// </summary>
		public double Lon { get; set; }
	}
}
