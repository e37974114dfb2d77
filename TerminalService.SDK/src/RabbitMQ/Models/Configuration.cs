using System;

namespace TerminalService.SDK.RabbitMQ.Models
{
	/// <summary>
	/// Настройка подключения к шине событий RabbitMQ.
	/// </summary>
	public class Configuration
	{
		/// <summary>
		/// Host адрес/ip сервера.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Порт подключения к каналу.
		/// </summary>
		public int? Port { get; set; }

		/// <summary>
		/// Адрес сервера.
		/// </summary>
		public string VHost { get; set; }

		/// <summary>
		/// Имя пользователя.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Пароль для подключения.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Имя экземпляра.
		/// </summary>
		public string ClientName { get; set; }

		/// <summary>
		/// Использовать шифрование данных шины.
		/// </summary>
		public bool UseCryptoMessage { get; set; }

		/// <summary>
		/// Настройка шифрования данных.
		/// </summary>
		public CryptoProperty CryptoProperty { get; set; }

		/// <summary>
		/// AppId.
		/// </summary>
		public string ApplicationId { get; set; }
	}
}
