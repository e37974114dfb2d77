/*
 * Supplies the message bus connection settings: host, port, virtual host, credentials, client and
 * application names, and the encryption options.
 */
using TerminalService.SDK.RabbitMQ.Models;

namespace MessageBusClient
{
    public interface IConfigurationService
    {
        string Host { get; }

        int Port { get; }

        string VHost { get; }

        string UserName { get; }

        string Password { get; }

        string ClientName { get; }

	    bool UseCryptoMessage { get; }

	    CryptoProperty CryptoProperty { get; }

	    string ApplicationId { get; }
    }
}
