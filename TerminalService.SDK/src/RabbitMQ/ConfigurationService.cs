/*
 * Runs the caller's configuration action once against a fresh Configuration model and copies the
 * resulting values into read-only properties. Port falls back to 5672, the standard AMQP port,
 * when it is left unset, and ApplicationId falls back to an empty string. Every other value is
 * copied as given, null included. The module registers this type per resolve, so the action runs
 * again for every new instance.
 */
using MessageBusClient;
using TerminalService.SDK.RabbitMQ.Models;

namespace TerminalService.SDK.RabbitMQ
{
    /// <inheritdoc />
    internal class ConfigurationService : IConfigurationService 
    {
        /// <summary>
        /// Configuration object
        /// </summary>
        /// <param name="configuration"></param>
        public ConfigurationService(System.Action<Models.Configuration> configuration)
        {
            var config = new Models.Configuration();
            configuration(config);
            Host = config.Host;
            Port = config.Port ?? 5672;
            VHost = config.VHost;
            UserName = config.UserName;
            Password = config.Password;
            ClientName = config.ClientName;
            UseCryptoMessage = config.UseCryptoMessage;
            CryptoProperty = config.CryptoProperty;
            ApplicationId = config.ApplicationId ?? string.Empty;
        }

        /// <inheritdoc />
        public string Host { get; }

        /// <inheritdoc />
        public int Port { get; }

        /// <inheritdoc />
        public string VHost { get; }

        /// <inheritdoc />
        public string UserName { get; }

        /// <inheritdoc />
        public string Password { get; }

        /// <inheritdoc />
        public string ClientName { get; }

        /// <inheritdoc />
        public bool UseCryptoMessage { get; }

        /// <inheritdoc />
        public CryptoProperty CryptoProperty { get; }

        /// <inheritdoc />
        public string ApplicationId { get; }
    }
}
