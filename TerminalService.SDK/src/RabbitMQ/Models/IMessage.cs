/*
 * A received message: its typed body together with its RabbitMQ basic properties.
 */
using RabbitMQ.Client;

namespace TerminalService.SDK.RabbitMQ.Models
{
    public interface IMessage<T>
    {
        IBasicProperties Properties { get; }

        T Body { get; }
    }
}
