using Newtonsoft.Json;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Настройки RMQ шины событий.
	/// </summary>
	public class RabbitMqConfig
	{
		/// <summary>
		/// Порт сервера.
		/// </summary>
		[JsonProperty("port")]
		public int Port { get; set; }

		/// <summary>
		/// Пользователь.
		/// </summary>
		[JsonProperty("user")]
		public string User { get; set; } = string.Empty;

		/// <summary>
		/// Пароль.
		/// </summary>
		[JsonProperty("password")]
		public string Password { get; set; } = string.Empty;

		/// <summary>
		/// Адрес.
		/// </summary>
		[JsonProperty("vhost")]
		public string Vhost { get; set; } = string.Empty;

		/// <summary>
		/// IP-адрес сервера.
		/// </summary>
		[JsonProperty("host")]
		public string Host { get; set; } = string.Empty;
	}
}
