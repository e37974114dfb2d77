namespace TerminalService.SDK.RabbitMQ.Models
{
	/// <summary>
	/// A null Exchange uses the body type name, and a null RouteKey binds with the queue name. The
	/// queue is always declared durable.
	/// </summary>
	public class SubscribeProperty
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

		/// <summary>
		/// Эксклюзивная.
		/// </summary>
		public bool Exclusive { get; set; }

		/// <summary>
		/// Авто удаление
		/// </summary>
		public bool AutoDelete { get; set; }
	}
}
