/*
 * Autofac module that wires the terminal service to its helpers, registering the device,
 * file-system and terminal services and the HttpClientFabric as single instances.
 */
using Autofac;
using Clients.General.HttpClient;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.Services;

namespace TerminalService.SDK
{
	/// <summary>
	/// Registers the terminal service and what it needs; the caller registers Serilog's ILogger.
	/// </summary>
	public class TerminalServiceModule : Module
	{
		public ITerminalServiceConfiguration Configuration { get; set; }

		protected override void Load(ContainerBuilder builder)
		{
			// Configuration must be set before Load. Its value is captured here, while the
			// HttpClientFabric lambda reads Configuration.Server only when the fabric is first
			// resolved.
			builder.RegisterInstance(Configuration).As<ITerminalServiceConfiguration>();
			builder.Register(ctx => new HttpClientFabric(Configuration.Server)).AsSelf().SingleInstance();
			builder.RegisterType<DeviceService>().As<IDeviceService>().SingleInstance();
			builder.RegisterType<FileSystemService>().As<IFileSystemService>().SingleInstance();
			builder.RegisterType<Services.TerminalService>().As<ITerminalService>().SingleInstance();
		}
	}
}
