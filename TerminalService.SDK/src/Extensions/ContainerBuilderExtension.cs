using Autofac;
using System;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.Models;
using TerminalService.SDK.RabbitMQ;

namespace TerminalService.SDK.Extensions
{
	/// <summary>
	/// Методы расширения построителя зависимостей.
	/// </summary>
	public static class ContainerBuilderExtension
	{
		/// <summary>
		/// Добавить клиента для комплексов.
		/// </summary>
		/// <param name="builder"><inheritdoc cref="ContainerBuilder"/>.</param>
		/// <param name="terminalServiceConfiguration">Конфигурация сервера терминала.</param>
		/// <returns><inheritdoc cref="ContainerBuilder"/>.</returns>
		public static ContainerBuilder AddTerminalService(this ContainerBuilder builder, Action<ITerminalServiceConfiguration> terminalServiceConfiguration)
		{
			// The callback runs once, here, before any registration. The messaging module is
			// registered first, so if both modules register the same service, the terminal
			// module's registration wins.
			var configuration = new TerminalServiceConfiguration();
			terminalServiceConfiguration(configuration);
			builder.RegisterModule<RabbitMQClientModule>();
			builder.RegisterModule(new TerminalServiceModule { Configuration = configuration });
			return builder;
		}
	}
}
