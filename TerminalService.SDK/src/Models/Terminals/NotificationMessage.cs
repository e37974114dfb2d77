using System;
using TerminalService.SDK.Enums;

namespace TerminalService.SDK.Models.Terminals
{
	/// <summary>
	/// Сообщение оповещения.
	/// </summary>
	public class NotificationMessage
	{
		/// <summary>
		/// Заголовок.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Сообщение.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Отправить в.
		/// </summary>
		public DateTimeOffset? SendAt { get; set; }

		/// <summary>
		/// Уровень важности.
		/// </summary>
		public NotificationLevel? Level { get; set; }
	}
}
