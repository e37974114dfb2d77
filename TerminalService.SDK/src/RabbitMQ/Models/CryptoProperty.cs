using TerminalService.SDK.RabbitMQ.Enums;

namespace TerminalService.SDK.RabbitMQ.Models
{
	/// <summary>
	/// Свойство.
	/// </summary>
	public class CryptoProperty
	{
		/// <summary>
		/// The type, key and initialization vector are set only here.
		/// </summary>
		public CryptoProperty(CryptoType type, string key, string iv)
		{
			Type = type;
			Key = key;
			Iv = iv;
		}

		/// <summary>
		/// Тип шифрования.
		/// </summary>
		public CryptoType Type { get; }

		/// <summary>
		/// Ключ.
		/// </summary>
		public string Key { get; }

		/// <summary>
		/// Вектор иниц.
		/// </summary>
		public string Iv { get; }
	}
}
