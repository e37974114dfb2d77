using Newtonsoft.Json;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Запрос на обновление конфигурации.
	/// </summary>
	/// <typeparam name="TData">Тип данных.</typeparam>
	public class UpdateConfig<TData> where TData : class
	{
		/// <summary>
		/// Ключ родительской настройки.
		/// </summary>
		[JsonProperty("key")]
		public string Key { get; set; }

		/// <summary>
		/// Данные конфигурации.
		/// </summary>
		[JsonProperty("data")]
		public TData Data { get; set; }
	}
}
