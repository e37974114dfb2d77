/*
 * Plain message queue connection settings; Port is nullable, so it can stay unset.
 */
namespace TerminalService.SDK.Models
{
	public class MessageQueueConfiguration
	{
		public string Server { get; set; }

		public int? Port { get; set; }

		public string User { get; set; }

		public string Password { get; set; }

		public string VHost { get; set; }
	}
}
