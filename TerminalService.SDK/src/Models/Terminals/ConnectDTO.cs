using Newtonsoft.Json;
using System;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Модель успешного подключения.
	/// </summary>
	public class ConnectDTO
	{
		/// <summary>
		/// Идентификатор.
		/// </summary>
		[JsonProperty("id")]
		public Guid Id { get; set; }

		/// <summary>
		/// Конфигурация подключения к шине событий.
		/// </summary>
		[JsonProperty("rabbit_mq_config")]
		public RabbitMqConfig RabbitMqConfig { get; set; }

		/// <summary>
		/// Конфигурация.
		/// </summary>
		[JsonProperty("config")]
		public ComponentConfig Config { get; set; }

		/// <summary>
		/// Задачи.
		/// </summary>
		[JsonProperty("tasks")]
		public TerminalTask[] Tasks { get; set; } = Array.Empty<TerminalTask>();

	}
}
