/*
 * Supplies the plugin-specific container setup and lifecycle that EntryPoint drives. Configuration
 * adds registrations on top of the SDK builder chain, Run starts the singleton services and
 * reports terminal attributes to the terminal service, and Stop halts those services. Run and Stop
 * get the same built container, and Stop is called before that container is disposed.
 * GetAttributes gathers host, restaurant, terminal, user and version details into a string map,
 * each group in its own try block so that one unavailable source does not drop the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Autofac;
using Autofac.Builder;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using System.Reactive.Disposables;
using System.Reflection;
using PluginContext = Resto.Front.Api.PluginContext;
using INotificationService = Plugin.App.Interfaces.INotificationService;
using Serilog;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Interfaces;

namespace Plugin
{
    public class FrontPlugin : Plugin.Sdk.Interfaces.IFrontPlugin
    {
        //Что здесь нужно регистрировать? То, что не Iiko.Front.Api.
        public void Configuration(ContainerBuilder builder)
        {
            builder.Register(context => new CachingService()).As<IAppCache>().SingleInstance();
            builder
                .RegisterType<CachingService>()
                .As<IAppCache>()
                .SingleInstance();

            // No lifetime is set, so Autofac runs this delegate on every resolution, and each
            // consumer gets whatever the configuration service's Get returns at that moment.
            builder.Register(ctx => ctx.Resolve<BaseConfigurationService<PluginConfiguration>>()?.Get())
                .AsSelf();
            
            // Uses the same per-resolution pattern for the extension configuration.
            builder.Register(ctx => ctx.Resolve<BaseConfigurationService<PluginExtensionConfig>>()?.Get())
                .AsSelf();
            // These are singletons because Run and Stop each resolve them separately and must
            // reach the same started instances.
            builder.RegisterType<OrderService>().As<IOrderService>().SingleInstance();
            builder.RegisterType<CauseService>().As<ICauseService>().SingleInstance();
            builder.RegisterType<ViewService>().As<IViewService>().SingleInstance();
            builder.RegisterType<WidgetService>().As<IWidgetService>().SingleInstance();
            builder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();

            // The TERMINAL_SERVICE_SERVER environment variable overrides the fixed fallback
            // server, and the plugin name serves as the component key.
            builder.AddTerminalService(conf =>
            {
                conf.Server = Environment.GetEnvironmentVariable("TERMINAL_SERVICE_SERVER") ?? "http://203.0.113.10:5341";
                conf.ComponentKey = GeneralConstantsService.PluginName;
                conf.ComponentToken = "<component-token>";
                conf.UseDefaultAttributes = true;
            });
        }

        /// <summary>
        /// Starts the widget, cause, order and notification services in that order. It then merges
        /// the terminal service's default attributes with those from GetAttributes, pushes them,
        /// and connects over the message queue. Both async calls are blocked on synchronously, so
        /// Run and the EntryPoint constructor do not return until the terminal service answers or
        /// throws. An exception thrown there propagates to EntryPoint, where it is logged.
        /// </summary>
        public void Run(IContainer container, CompositeDisposable subscription)
        {
            container.Resolve<IWidgetService>().Start();
            container.Resolve<ICauseService>().Start();

            container.Resolve<IOrderService>().Start();
            container.Resolve<INotificationService>().Start();

            var terminalService = container.Resolve<ITerminalService>();
            
            
            var defaultAttributes = terminalService.GetAttributes();
            defaultAttributes.AddRange(GetAttributes(container));

            terminalService.UpdateAttributesAsync(defaultAttributes)
                .ConfigureAwait(false)
                .GetAwaiter()
                .GetResult();
            terminalService.ConnectWithMqAsync().ConfigureAwait(false).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Stops the same singletons that Run started, in a different order. It does not dispose
        /// them; that is left to the container, which EntryPoint disposes afterwards.
        /// </summary>
        public void Stop(IContainer container)
        {
            container.Resolve<IWidgetService>().Stop();
            container.Resolve<IOrderService>().Stop();
            container.Resolve<ICauseService>().Stop();
            container.Resolve<INotificationService>().Stop();
        }

        /// <summary>
        /// Returns no extra tags, so the logger set up in EntryPoint receives an empty tag set.
        /// </summary>
        public Dictionary<string, string> GetTags(IComponentContext context)
        {
            return new Dictionary<string, string>();
        }

        public void Dispose()
        {
        }
        
                
        /// <summary>
        /// Keys are dotted names grouped by source. An exception inside a group, such as a
        /// duplicate key from Add or a null host object, is logged at Information level. Entries
        /// added before the failing line in that group are kept, and the remaining groups still
        /// run.
        /// </summary>
        private Dictionary<string, string> GetAttributes(IContainer container)
        {
            var operationService = container.Resolve<IOperationService>();
            var integrationService = container.Resolve<IPluginIntegrationService>();
            var generalConstantsService = container.Resolve<IGeneralConstantsService>();
            var credentials = container.Resolve<Resto.Front.Api.Data.Security.ICredentials>();
            var logger = container.Resolve<ILogger>();

            var dictionary = new Dictionary<string, string>();
            try
            {
                var deliverySettings = operationService.GetHostDeliverySettings();
                dictionary.Add("Terminal.Settings.DefaultDeliveryDuration",
                    deliverySettings.DefaultDeliveryDuration.ToString());
                dictionary.Add("Terminal.Settings.DefaultSelfServiceDeliveryDuration",
                    deliverySettings.DefaultSelfServiceDeliveryDuration.ToString());
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                var hostRestaurant = operationService.GetHostRestaurant();
                dictionary.Add("Restaurant.Address", hostRestaurant.Address);
                dictionary.Add("Restaurant.CompanyName", hostRestaurant.CompanyName);
                dictionary.Add("Restaurant.DepartmentId", hostRestaurant.DepartmentId.ToString());
                dictionary.Add("Restaurant.LegalAddress", hostRestaurant.LegalAddress);
                dictionary.Add("Restaurant.LegalName", hostRestaurant.LegalName);
                dictionary.Add("Restaurant.Name", hostRestaurant.Name);
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                var hostTerminal = operationService.GetHostTerminal();
                dictionary.Add("Terminal.Id", hostTerminal.Id.ToString());
                dictionary.Add("Terminal.Name", hostTerminal.Name);
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                var hostTerminalsGroup = operationService.GetHostTerminalsGroup();
                dictionary.Add("Terminal.Group.Id", hostTerminalsGroup.Id.ToString());
                dictionary.Add("Terminal.Group.Name", hostTerminalsGroup.Name);
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                var hostTerminalSettings = operationService.GetHostTerminalSettings();
                // A missing culture gives a null value rather than an exception, and the filter at
                // the end drops such entries.
                dictionary.Add("Terminal.Settings.Culture.EnglishName",
                    hostTerminalSettings.Culture?.EnglishName);
                dictionary.Add("Terminal.Settings.Culture.Name", hostTerminalSettings.Culture?.Name);
                dictionary.Add("Terminal.Settings.IsMainTerminal",
                    hostTerminalSettings.IsMainTerminal.ToString());
                dictionary.Add("Terminal.Settings.UICulture.EnglishName",
                    hostTerminalSettings.UICulture?.EnglishName);
                dictionary.Add("Terminal.Settings.UICulture.Name", hostTerminalSettings.UICulture?.Name);
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                dictionary.Add("Terminal.FrontVersion", integrationService.GetApplicationVersion());
                // Each path entry records the parent of the directory, not the directory itself.
                // For an assembly at C:\A\B\plugin.dll this gives C:\A. At a drive root Parent is
                // null, so the dereference throws and the rest of this group is skipped.
                dictionary.Add("Terminal.PluginDirectoryPath",
                    new DirectoryInfo(
                            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location))
                        .Parent.FullName);
                dictionary.Add("Terminal.ConfigsDirectoryPath",
                    new DirectoryInfo(integrationService.GetConfigsDirectoryPath()).Parent.FullName);
                dictionary.Add("Terminal.DataStorageDirectoryPath",
                    new DirectoryInfo(integrationService.GetDataStorageDirectoryPath()).Parent.FullName);
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                // Builds one key per project, App.<ProjectName>.Version, whose value is the
                // release version and release type joined by a hyphen.
                dictionary.Add($"App.{generalConstantsService.ProjectName}.Version",
                    $"{generalConstantsService.ReleaseVersion}-{generalConstantsService.ReleaseType}");
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                // Reports whether the process's Windows identity belongs to the built-in
                // Administrators role.
                var isInRole = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(
                    WindowsBuiltInRole.Administrator);
                dictionary.Add("WindowsBuiltInRole.IsAdministrator", isInRole.ToString());
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            try
            {
                // Looks up the user for the credentials registered in the container.
                var hostUser = operationService.GetUser(credentials);
                dictionary.Add("Terminal.User.Id", hostUser.Id.ToString());
                dictionary.Add("Terminal.User.Name", hostUser.Name);
            }
            catch (Exception ex)
            {
                logger?.Information(ex, ex.Message);
            }

            // Values may be null at this point. They are removed here, and ToDictionary copies the
            // remaining pairs into a new map.
            return dictionary
                .Where(item => item.Value != null)
                .ToDictionary(item => item.Key, item => item.Value);
        }
    }
}
