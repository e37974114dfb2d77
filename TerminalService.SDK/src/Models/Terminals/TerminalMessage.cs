using Newtonsoft.Json;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Сообщение терминала.
	/// </summary>
	public class TerminalMessage
	{
		/// <summary>
		/// Метод.
		/// </summary>
		[JsonProperty("method")]
		public string Method { get; set; }
	}

	/// <inheritdoc />
	public class TerminalMessage<TData> : TerminalMessage where TData : class
	{
		/// <summary>
		/// Полезная нагрузка.
		/// </summary>
		[JsonProperty("data")]
		public TData Data { get; set; }
	}
}
