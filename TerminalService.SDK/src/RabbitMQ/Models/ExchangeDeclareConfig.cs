using TerminalService.SDK.RabbitMQ.Enums;

namespace TerminalService.SDK.RabbitMQ.Models
{
	/// <summary>
	/// Заголовки обменника.
	/// </summary>
	public class ExchangeDeclareConfig
	{
		/// <summary>
		/// Наименования обменника данных.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Тип обменника.
		/// </summary>
		public ExchangeType Type { get; }

		/// <summary>
		/// Авто удаление.
		/// </summary>
		public bool AsAutoDelete { get; }

		/// <summary>
		/// Сохранять ли в RMQ после перезапуска.
		/// </summary>
		public bool AsDurable { get; }

		/// <summary>
		/// The defaults give a durable topic exchange that is not auto-deleted. The enum member
		/// name is sent as the broker exchange type.
		/// </summary>
		public ExchangeDeclareConfig(string name, ExchangeType type = ExchangeType.topic, bool asDurable = true, bool asAutoDelete = false)
		{
			Name = name;
			Type = type;
			AsDurable = asDurable;
			AsAutoDelete = asAutoDelete;
		}
	}
}
