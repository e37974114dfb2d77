/*
 * Opens one RabbitMQ connection from the settings held by IConfigurationService and exposes a
 * single channel on it as Client. The connection is created in the constructor, so construction
 * throws at once if the broker cannot be reached. IsConnected is kept in step by the connection's
 * shutdown event. The module registers this class as a single instance, so every user shares the
 * connection until Dispose closes it.
 */
using System;
using RabbitMQ.Client;
using Serilog;
using MessageBusClient;

namespace TerminalService.SDK.RabbitMQ
{
    /// <summary>
    /// Класс доступа к шине сообщений на основе RabbitMQ
    /// </summary>
    internal class BusRabbitMQ : IBusRabbitMQ, IDisposable
    {
        /// <summary>
        /// Состояние соединения шины
        /// </summary>
        public bool IsConnected { get; set; }

        private readonly IConnection _connection;
        private readonly ILogger? _logger;
        private readonly IConfigurationService _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="logger">Интерфейс логирования Serilog</param>
        public BusRabbitMQ(ILogger? logger, IConfigurationService configuration)
        {
            _logger = logger;
            _configuration = configuration;

            var factory = new ConnectionFactory
            {
                HostName = _configuration.Host,
                Port = _configuration.Port,
                UserName = _configuration.UserName,
                Password = _configuration.Password,
                VirtualHost = _configuration.VHost,
                ClientProvidedName = _configuration.ClientName
            };

            _connection = factory.CreateConnection();
            // Client is one channel on this connection, shared by everything that resolves this
            // single instance.
            Client = _connection.CreateModel();

            // Only the shutdown event is handled, and nothing in this class sets IsConnected back
            // to true, so once it is false it stays false for this instance.
            _connection.ConnectionShutdown += (sender, args) => { IsConnected = false; };

            IsConnected = _connection.IsOpen;

            _logger?.Debug("Create Client to RabbitMQ [{0}:{1}], connection is open - {2}", _configuration.Host,
                _configuration.Port, _connection.IsOpen);
        }

        /// <summary>
        /// Клиент RabbitMQ
        /// </summary>
        public IModel Client { get; }

        #region Implementation of IDisposable

        public void Dispose()
        {
            _connection.Close();
            _connection.Dispose();
        }

        #endregion
    }
}
