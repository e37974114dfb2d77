/*
 * Exposes a RabbitMQ channel (IModel) and whether the connection is up.
 */
using RabbitMQ.Client;

namespace TerminalService.SDK.RabbitMQ
{
    public interface IBusRabbitMQ
    {
        bool IsConnected { get; }

        IModel Client { get; }
    }
}
