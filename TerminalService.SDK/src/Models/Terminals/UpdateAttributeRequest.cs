using Newtonsoft.Json;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Запрос на обновление атрибута.
	/// </summary>
	public class UpdateAttributeRequest
	{
		/// <summary>
		/// Ключ.
		/// </summary>
		[JsonProperty("key")]
		public string Key { get; set; }

		/// <summary>
		/// Значение.
		/// </summary>
		[JsonProperty("value")]
		public string Value { get; set; }
	}
}
