namespace TerminalService.SDK.RabbitMQ.Models
{
	/// <summary>
	/// Publish routes only by Exchange and RouteKey. A null Exchange uses an exchange named after
	/// the body type.
	/// </summary>
	public class PublishProperty
	{
		/// <summary>
		/// Наименование очереди.
		/// </summary>
		public string Queue { get; set; }

		/// <summary>
		/// Наименование обменника.
		/// </summary>
		public ExchangeDeclareConfig Exchange { get; set; }

		/// <summary>
		/// Правило треиспортировки.
		/// </summary>
		public string RouteKey { get; set; }
	}
}
