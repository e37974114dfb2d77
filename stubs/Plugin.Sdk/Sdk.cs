// Stand-in for the maker's plug-in SDK (namespace Plugin.Sdk), which no registry serves: only what
// the plug-in calls. It builds the plug-in's container from the host's services, its logger, its
// constants and its configuration services, and keeps the plug-in's settings in XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using System.Xml.Serialization;
using Autofac;
using LazyCache;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;
using IFrontPlugin = Plugin.Sdk.Interfaces.IFrontPlugin;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// The plug-in's part in the container: what it registers, starts and stops.
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
        void Configuration(ContainerBuilder builder);
        void Run(IContainer container, CompositeDisposable subscription);
        void Stop(IContainer container);
        Dictionary<string, string> GetTags(IComponentContext context);
    }

    public interface IGeneralConstantsService
    {
        string IikoUserPin { get; }
        string ProjectName { get; }
        string ReleaseVersion { get; }
        string ReleaseType { get; }
    }
}

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Settings of type <typeparamref name="T"/> kept as XML in the host's configs folder.
    /// </summary>
    public abstract class BaseConfigurationService<T> where T : class
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(T));
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;
        private readonly Subject<T> _changed = new Subject<T>();

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract T GetDefaultConfig();
        protected abstract string BaseConfigFileName { get; }
        protected abstract string ConfigFileName { get; }

        /// <summary>
        /// Each saved configuration.
        /// </summary>
        public IObservable<T> Changed => _changed;

        private string CacheKey => GetType().FullName;

        /// <summary>
        /// The cached configuration, loaded on first use.
        /// </summary>
        public T Get() => _appCache.GetOrAdd(CacheKey, Load);

        /// <summary>
        /// The saved file, else the base file shipped beside it, else the default.
        /// </summary>
        public T Load() => Read(ConfigFileName) ?? Read(BaseConfigFileName) ?? GetDefaultConfig();

        public void Save(T config)
        {
            var path = Path.Combine(_integrationService.GetConfigsDirectoryPath(), ConfigFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
                Serializer.Serialize(stream, config);
            _appCache.Add(CacheKey, config);
            _changed.OnNext(config);
        }

        private T Read(string fileName)
        {
            var path = Path.Combine(_integrationService.GetConfigsDirectoryPath(), fileName);
            if (!File.Exists(path))
                return null;
            try
            {
                using (var stream = File.OpenRead(path))
                    return (T)Serializer.Deserialize(stream);
            }
            catch (Exception e)
            {
                _logger?.Warning(e, "Config {Path} is not readable: {ExMessage}", path, e.Message);
                return null;
            }
        }
    }
}

namespace Plugin.Sdk.Extensions.Builder
{
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// The host's services from its plug-in context, and the credentials of the plug-in's user.
        /// </summary>
        public static ContainerBuilder AddIiko(this ContainerBuilder builder)
        {
            builder.Register(ctx => PluginContext.Operations).As<IOperationService>().ExternallyOwned();
            builder.Register(ctx => PluginContext.Notifications).As<INotificationService>().ExternallyOwned();
            builder.Register(ctx => PluginContext.Integration).As<IPluginIntegrationService>().ExternallyOwned();
            builder.Register(ctx => ctx.Resolve<IOperationService>()
                    .AuthenticateByPin(ctx.Resolve<IGeneralConstantsService>().IikoUserPin))
                .As<Resto.Front.Api.Data.Security.ICredentials>()
                .SingleInstance();
            return builder;
        }

        /// <summary>
        /// Serilog's logger from <paramref name="configure"/>, enriched with the plug-in's tags; it
        /// is also Log.Logger.
        /// </summary>
        public static ContainerBuilder AddLogger(this ContainerBuilder builder, Func<LoggerConfiguration> configure,
            Func<IComponentContext, Dictionary<string, string>> tagsFactory)
        {
            builder.Register(ctx =>
            {
                var configuration = configure();
                foreach (var tag in tagsFactory(ctx))
                    configuration.Enrich.WithProperty(tag.Key, tag.Value);
                return Log.Logger = configuration.CreateLogger();
            }).As<ILogger>().SingleInstance();
            return builder;
        }

        public static ContainerBuilder AddGeneralConstantsService<T>(this ContainerBuilder builder)
            where T : IGeneralConstantsService
        {
            builder.RegisterType<T>().As<IGeneralConstantsService>().SingleInstance();
            return builder;
        }

        /// <summary>
        /// Each configuration service of the assembly under its base type. Types that cannot load
        /// (WPF views under Mono) are skipped here: Mono raises the failure past Autofac's own scan.
        /// </summary>
        public static ContainerBuilder RegisterServices(this ContainerBuilder builder, Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(type => type != null).ToArray();
            }

            builder.RegisterTypes(types.Where(type => !type.IsAbstract && ConfigurationBase(type) != null).ToArray())
                .As(ConfigurationBase)
                .SingleInstance();
            return builder;
        }

        private static Type ConfigurationBase(Type type)
        {
            for (var current = type.BaseType; current != null; current = current.BaseType)
                if (current.IsGenericType && current.GetGenericTypeDefinition() == typeof(BaseConfigurationService<>))
                    return current;
            return null;
        }

        public static ContainerBuilder AddPluginConfigurations(this ContainerBuilder builder, IFrontPlugin plugin)
        {
            plugin.Configuration(builder);
            return builder;
        }

        /// <summary>
        /// This stand-in has no workers to register: the plug-in has none.
        /// </summary>
        public static ContainerBuilder AddAndRegisterWorkers(this ContainerBuilder builder, Assembly assembly,
            CompositeDisposable subscription) => builder;

        /// <summary>
        /// This stand-in has no handlers to register: the plug-in has none.
        /// </summary>
        public static ContainerBuilder AddAndRegisterHandlers(this ContainerBuilder builder, Assembly assembly,
            CompositeDisposable subscription) => builder;

        /// <summary>
        /// This stand-in has no screens to register: the plug-in has none.
        /// </summary>
        public static ContainerBuilder RegisterScreens(this ContainerBuilder builder, Assembly assembly) => builder;

        /// <summary>
        /// This stand-in has no payment processors to register: the plug-in has none.
        /// </summary>
        public static ContainerBuilder AddAndRegisterPaymentProcessors(this ContainerBuilder builder, Assembly assembly,
            CompositeDisposable subscription) => builder;
    }
}

namespace Plugin.Sdk.Extensions.Container
{
    public static class ContainerExtensions
    {
        public static IContainer SetContainerToLocator(this IContainer container, Action<IContainer> setter)
        {
            setter(container);
            return container;
        }

        /// <summary>
        /// This stand-in sets no reactive lifetime scope: the plug-in resolves nothing through one.
        /// </summary>
        public static IContainer SetReactiveLifetimeScope(this IContainer container) => container;

        /// <summary>
        /// This stand-in creates nothing ahead: the plug-in marks no type for precreation.
        /// </summary>
        public static IContainer CreateAllWithPrecreationAttribute(this IContainer container) => container;

        public static IContainer RunPlugin(this IContainer container, IFrontPlugin plugin, CompositeDisposable subscription)
        {
            plugin.Run(container, subscription);
            return container;
        }
    }
}
