/*
 * Starts the plugin when the host creates it and shuts it down when the host disposes it. The
 * constructor builds an Autofac container through a chain of SDK extension calls that scan this
 * assembly for workers, handlers, screens, services and payment processors, then hands the
 * finished container to FrontPlugin to run. Dispose undoes this in reverse: it stops FrontPlugin,
 * disposes the container and then disposes the shared subscription bag. The CompositeDisposable is
 * passed into the registration steps so that the subscriptions they create are released together
 * at the end.
 */
using System;
using Autofac;
using Autofac.Builder;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Wpf;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf.Extensions;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;

namespace Plugin
{
    [PluginLicenseModuleId(GeneralConstantsService.PluginLicense)]
    public class EntryPoint : Resto.Front.Api.IFrontPlugin
    {
        /// <summary>
        /// Stays null if any step of the construction chain throws, because it is assigned only
        /// after RunPlugin returns; Dispose therefore calls it null-conditionally.
        /// </summary>
        private readonly IContainer _container;
        private readonly CompositeDisposable _subscription = new CompositeDisposable();
        /// <summary>
        /// Created before the container because its GetTags method and its configurations are fed
        /// into the builder chain, and the same instance later runs and stops the services.
        /// </summary>
        private readonly Plugin.Sdk.Interfaces.IFrontPlugin _frontPlugin;
        
        public EntryPoint()
        {
            try
            {
                var executingAssembly = Assembly.GetExecutingAssembly();
                Plugin.Sdk.Wpf.Extensions.ViewExtensions.Initialize(Application.Current);
                _frontPlugin = new FrontPlugin(); 
                // Calls before Build add registrations; the calls after it work on the built
                // container, publishing it to the WPF plugin context before precreated instances
                // are made and RunPlugin starts the services.
                _container =
                    new ContainerBuilder()
                        .AddIiko()
                        .AddLogger(
                            configure: () => new LoggerConfiguration(),
                            tagsFactory: _frontPlugin.GetTags)
                        .AddAndRegisterWorkers(executingAssembly, _subscription)
                        .AddAndRegisterHandlers(executingAssembly, _subscription)
                        .AddGeneralConstantsService<GeneralConstantsService>()
                        .RegisterScreens(executingAssembly)
                        .RegisterServices(executingAssembly)
                        .AddAndRegisterPaymentProcessors(executingAssembly, _subscription)
                        .AddPluginConfigurations(_frontPlugin)
                        .Build(ContainerBuildOptions.None)
                        .SetContainerToLocator(Plugin.Sdk.Wpf.PluginContext.SetContainer)
                        .SetReactiveLifetimeScope()
                        .CreateAllWithPrecreationAttribute()
                        .RunPlugin(_frontPlugin, _subscription);
            }
            catch (Exception e)
            {
                // Startup failures are logged, not rethrown, so the host keeps the plugin loaded
                // without a container.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Each teardown step has its own try block, so a failure in one still lets the later ones
        /// run. InvalidComObjectException is logged as a warning, and other exceptions as errors.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _frontPlugin.Stop(_container);
            }
            catch (InvalidComObjectException e)
            {
                PluginContext.Log.Warn(e.Message);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            
            try
            {
                _container?.Dispose();
            }
            catch (InvalidComObjectException e)
            {
                PluginContext.Log.Warn(e.Message);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            
            try
            {
                _subscription.Dispose();
            }
            catch (InvalidComObjectException e)
            {
                PluginContext.Log.Warn(e.Message);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            
            // Flushes the static Serilog logger once everything is disposed, so events logged
            // during teardown are written out.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
