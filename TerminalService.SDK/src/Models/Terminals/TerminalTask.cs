using Newtonsoft.Json;
using System;
using TerminalService.SDK.Enums;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Задача терминала.
	/// </summary>
	public class TerminalTask
	{
		/// <summary>
		/// Идентификатор.
		/// </summary>
		[JsonProperty("id")]
		public Guid Id { get; set; }

		/// <summary>
		/// Метод.
		/// </summary>
		[JsonProperty("method")]
		public string Method { get; set; } = string.Empty;

		/// <summary>
		/// Дата и время создания.
		/// </summary>
		[JsonProperty("created_at")]
		public DateTimeOffset CreatedAt { get; set; }

		/// <summary>
		/// Относительное время истечения срока.
		/// </summary>
		[JsonProperty("relative_expiration")]
		public int RelativeExpiration { get; set; } = (int)TimeSpan.FromHours(1).TotalSeconds;

		/// <summary>
		/// Статус выполнения.
		/// </summary>
		[JsonProperty("status")]
		public TerminalTaskStatus Status { get; set; } = TerminalTaskStatus.Success;
	}

	/// <summary>
	/// Задача терминала.
	/// </summary>
	public class TerminalTask<TPayload> : TerminalTask
		where TPayload : class
	{
		/// <summary>
		/// Полезная нагрузка.
		/// </summary>
		[JsonProperty("payload")]
		public TPayload Payload { get; set; }
	}
}
