/*
 * Autofac module that wires up the RabbitMQ client services from a configuration action. The
 * constructor runs the action once, only to check that message encryption comes with its crypto
 * properties. It keeps the action so that each resolved ConfigurationService can run it again. The
 * fabric and the bus connection are single instances, and the configuration, serializer, crypto
 * and pub-sub services are created per resolve.
 */
using System;
using Autofac;
using MessageBusClient;
using TerminalService.SDK.RabbitMQ.Models;

namespace TerminalService.SDK.RabbitMQ
{
    public class RabbitMQClientModule : Module
    {
        private Action<Models.Configuration> Configuration { get; }

        public RabbitMQClientModule(System.Action<Models.Configuration> configuration)
        {
            Configuration = configuration;
            var config = new Models.Configuration();
            configuration(config);

            if (config is not null)
            {
                if (config.UseCryptoMessage && config.CryptoProperty is null)
                {
                    throw new NullReferenceException("Not cryptographic property was passed");
                }
            }
        }

        /// <summary>
        /// No-op action: every setting keeps the model's defaults, and ConfigurationService turns
        /// the unset Port into 5672.
        /// </summary>
        public RabbitMQClientModule()
            => Configuration = cfg => { };

        protected override void Load(ContainerBuilder builder)
        {
            builder
                .Register(ctx =>
                    new RabbitMqFabric(ctx.Resolve<ILifetimeScope>()))
                .SingleInstance();
            builder.Register(ctx => new ConfigurationService(Configuration)).As<IConfigurationService>();
            builder.RegisterType<SerializerService>().As<ISerializerService>();
            builder.RegisterType<CryptoService>().As<ICryptoService>();
            builder.RegisterType<BusRabbitMQ>().As<IBusRabbitMQ>().SingleInstance();
            builder.RegisterType<PubSubRabbitMQ>().As<IPubSub>();
        }
    }
}
