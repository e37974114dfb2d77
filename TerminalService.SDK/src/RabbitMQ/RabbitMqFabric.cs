using Autofac;
using MessageBusClient;
using Serilog;
using System;
using TerminalService.SDK.RabbitMQ.Models;

namespace TerminalService.SDK.RabbitMQ
{
	/// <summary>
	/// Resolves IPubSub clients from the Autofac scope, using either the registered configuration
	/// or one supplied per call.
	/// </summary>
	public class RabbitMqFabric
	{
		private readonly ILifetimeScope _scope;

		public RabbitMqFabric(ILifetimeScope scope)
		{
			_scope = scope;
		}

		public IPubSub GetClient()
		{
			return _scope.Resolve<IPubSub>();
		}

		public IPubSub GetClient(Action<Configuration> configuration)
		{
			var configurationService = new ConfigurationService(configuration);
			var configurationParameter = new TypedParameter(
				typeof(IConfigurationService)
				, configurationService);

			var loggerParameter = new TypedParameter(typeof(ILogger), _scope.Resolve<ILogger>());

			// The registered bus is a single instance that keeps the configuration it was first
			// made with, so this configuration gets a bus of its own, disposed with the scope. It,
			// the crypto service and the serializer are made first with the configuration built
			// here and are then handed to the client.
			var bus = new BusRabbitMQ(_scope.Resolve<ILogger>(), configurationService);
			_scope.Disposer.AddInstanceForDisposal(bus);
			var busParameter = new TypedParameter(typeof(IBusRabbitMQ), bus);
			var cryptoParameter = new TypedParameter(typeof(ICryptoService), _scope.Resolve<ICryptoService>(configurationParameter, loggerParameter));
			var serializerParameter = new TypedParameter(typeof(ISerializerService),
				_scope.Resolve<ISerializerService>(configurationParameter, cryptoParameter, loggerParameter));

			return _scope.Resolve<IPubSub>(
				configurationParameter,
				busParameter,
				serializerParameter,
				loggerParameter);
		}
	}
}
