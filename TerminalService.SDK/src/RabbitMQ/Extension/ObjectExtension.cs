using Newtonsoft.Json;
using System.Text;

namespace TerminalService.SDK.RabbitMQ.Extension
{
	/// <summary>
	/// Методы расширения object.
	/// </summary>
	public static class ObjectExtension
	{
		/// <summary>
		/// Преобразовать в json формат.
		/// </summary>
		/// <param name="value">Объект.</param>
		/// <returns>Данные в байт массиве.</returns>
		public static byte[] ToBytes(this object value)
		{
			// Plain UTF-8 JSON with no encryption. A null value becomes the four bytes of the text
			// null.
			return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
		}
	}
}
