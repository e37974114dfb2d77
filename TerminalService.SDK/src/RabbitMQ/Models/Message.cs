/*
 * Pairs a delivery's AMQP properties with its deserialized body, as Subscribe passes it to
 * handlers.
 */
using RabbitMQ.Client;
using TerminalService.SDK.Models;

namespace TerminalService.SDK.RabbitMQ.Models
{
	public class Message<TBody> : IMessage<TBody>
	{
		public Message(IBasicProperties properties, TBody body)
		{
			Properties = properties;
			Body = body;
		}
		public IBasicProperties Properties { get; }

		public TBody Body { get; }
	}
}
