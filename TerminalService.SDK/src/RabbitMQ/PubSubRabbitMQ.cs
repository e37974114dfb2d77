/*
 * Publishes and consumes typed messages over one RabbitMQ channel, which is taken from the bus at
 * construction. Both paths first declare an exchange whose name defaults to the body type's name.
 * Publish then serializes the body and stamps its properties, while Subscribe declares and binds a
 * queue and hands each deserialized delivery to the callback. The channel must be open when either
 * method is called, or ChannelErrorException is thrown.
 */
using MessageBusClient;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using RabbitMQ.Client.Exceptions;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerminalService.SDK.RabbitMQ.Enums;
using TerminalService.SDK.RabbitMQ.Models;

namespace TerminalService.SDK.RabbitMQ
{
	internal class PubSubRabbitMQ : IPubSub
	{
		private readonly ILogger _logger;
		private readonly ISerializerService _serializerService;
		private readonly IModel _client;
		private readonly IConfigurationService _configuration;

		public PubSubRabbitMQ(
			ILogger logger,
			IBusRabbitMQ bus,
			ISerializerService serializerService,
			IConfigurationService configurationService)
		{
			_logger = logger;
			_client = bus.Client;
			_serializerService = serializerService;
			_configuration = configurationService;
		}

		#region Define
		/// <summary>
		/// For example, Publish&lt;NotificationMessage&gt; with no Exchange set uses the exchange
		/// "NotificationMessage"; a non-empty name always wins.
		/// </summary>
		private static string GetExchangeName<TBody>(string exchangeName = null)
		{
			return !string.IsNullOrEmpty(exchangeName)
				? exchangeName
				: typeof(TBody).Name;
		}

		private void ExchangeDeclare(ExchangeDeclareConfig config)
		{
			_client
			.ExchangeDeclare(
				config.Name
				, config.Type.ToString()
				, config.AsDurable
				, config.AsAutoDelete);
		}

		/// <summary>
		/// Each message gets a fresh Snowflake id and a Content-type header holding the body type
		/// name. Caller headers are added after that, so a caller key named Content-type makes
		/// Dictionary.Add throw.
		/// </summary>
		private IBasicProperties GetProperties<TBody>(IDictionary<string, object> headers)
		{
			var basicProperties = _client.CreateBasicProperties();
			basicProperties.AppId = _configuration.ApplicationId ?? string.Empty;
			basicProperties.MessageId = SnowflakeId.Default().NextId().ToString();
			basicProperties.Headers = new Dictionary<string, object>()
			{
				{ "Content-type", typeof(TBody).Name }
			};
			if (headers != null)
				foreach (var item in headers)
					basicProperties.Headers.Add(item);

			// The timestamp is in whole Unix seconds, not milliseconds.
			basicProperties.Timestamp = new AmqpTimestamp(DateTimeOffset.Now.ToUnixTimeSeconds());
			basicProperties.ContentType = typeof(TBody).Name;
			return basicProperties;
		}

		#endregion Define

		#region Publish

		public void Publish<TBody>(Action<PublishProperty> property, TBody message, IDictionary<string, object> headers = null)
		{
			if (!_client.IsOpen)
				throw new ChannelErrorException(_client.ChannelNumber);

			var settings = new PublishProperty();
			property(settings);

			var exchangeName = GetExchangeName<TBody>(settings.Exchange?.Name);
			// The channel is shared by every client of the bus, and the client library forbids
			// concurrent publishes on one channel, so they run one at a time.
			lock (_client)
			{
				// Without an Exchange config, a durable, non-auto-delete topic exchange is
				// declared, and this happens on every publish.
				ExchangeDeclare(settings.Exchange ?? new ExchangeDeclareConfig(exchangeName));
				_client.BasicPublish(
					exchangeName
					, settings.RouteKey
					, GetProperties<TBody>(headers)
					, _serializerService.Serialize(message));
			}
		}

		public async Task PublishAsync<TBody>(
			Action<PublishProperty> property,
			TBody message,
			IDictionary<string, object> headers = default,
			CancellationToken token = default)
		{
			// The token only stops a publish that has not started yet; once Publish is running, it
			// runs to completion.
			await Task.Run(() => Publish(property, message, headers), token);
		}

		#endregion Publish

		#region Subscribe

		public void Subscribe<TBody>(Action<SubscribeProperty> property, Action<IMessage<TBody>> onMessage)
		{
			if (!_client.IsOpen)
				throw new ChannelErrorException(_client.ChannelNumber);

			var settings = new SubscribeProperty();
			property(settings);

			var exchangeName = GetExchangeName<TBody>(settings.Exchange?.Name);
			ExchangeDeclare(settings.Exchange ?? new ExchangeDeclareConfig(exchangeName));
			// The queue is always durable; an empty queue name lets the broker generate one.
			var queue = _client.QueueDeclare(settings.Queue, true, settings.Exclusive, settings.AutoDelete);
			// Without a RouteKey, the queue binds using its own name as the key.
			_client.QueueBind(queue.QueueName, exchangeName, settings.RouteKey ?? queue.QueueName);
			var consumer = new EventingBasicConsumer(_client);
			consumer.Received += (sender, delivery) =>
			{
				var result = _serializerService.Deserialize<TBody>(delivery.Body.ToArray());
				_logger?.Debug($"[{delivery.BasicProperties.MessageId}] Receive message: " +
					$"\r\nExchange: [{delivery.Exchange}]" +
					$"\r\nQueue: [{queue.QueueName}]" +
					$"\r\nRouteKey: [{delivery.RoutingKey}]\r\n" +
					$"Body: {result}");

				onMessage.Invoke(new Message<TBody>(delivery.BasicProperties, result));
			};

			// Auto-acknowledge is on, so a delivery counts as handled once it is received, even if
			// deserialization or onMessage throws.
			_client.BasicConsume(queue.QueueName, true, consumer);
		}

		#endregion Subscribe
	}
}
