using Newtonsoft.Json;
using System;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Конфигурация компонента терминала.
	/// </summary>
	public class ComponentConfig
	{
		/// <summary>
		/// Идентификатор терминала.
		/// </summary>
		[JsonProperty("terminal_id")]
		public Guid? TerminalId { get; set; }

		/// <summary>
		/// Ключ родительской настройки.
		/// </summary>
		[JsonProperty("key")]
		public string Key { get; set; }

		/// <summary>
		/// Данные конфигурации.
		/// </summary>
		[JsonProperty("data")]
		public object Data { get; set; }

		/// <summary>
		/// Дата и время обновления.
		/// </summary>
		[JsonProperty("updated_at")]
		public DateTimeOffset? UpdatedAt { get; set; }
	}
}
