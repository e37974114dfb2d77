/*
 * Runs the plug-in's services against an in-memory host, a local terminal server and the local
 * message broker. PluginFixture builds one container for the whole class, starts the cause, order
 * and notification services and connects the terminal service to the bus. Each test then resolves
 * what it needs from that shared container. The tests drive the code by raising host events or
 * pushing into the terminal service's subjects. They read the outcome from log events, reactive
 * lists, static event subjects and a broker queue. A test that stops a service or adds a host
 * cause leaves it that way for every test run after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using DynamicData;
using FrontHost;
using LazyCache;
using Newtonsoft.Json.Linq;
using Plugin;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Models.Notification;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Services;
using RabbitMQ.Client;
using Resto.Front.Api.Data.Common;
using Serilog;
using Serilog.Events;
using TerminalServer;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.Models.Terminals;
using Xunit;
using static Backend.Tests.Support;

namespace Backend.Tests
{
    /// <summary>
    /// The plug-in's container as EntryPoint builds it, but for the WPF line, with the in-memory
    /// host in the host's plug-in context; the services started as FrontPlugin.Run starts them but
    /// for the widget, which needs WPF and is only created first. Disposing unloads the plug-in as
    /// EntryPoint.Dispose does, so an unload that throws fails the run.
    /// </summary>
    public class PluginFixture : IAsyncLifetime
    {
        /// <summary>
        /// Receives every event of the plug-in's logger, because AddLogger writes to this sink.
        /// </summary>
        public LogSink Logs { get; } = new LogSink();
        public InMemoryHost Host { get; private set; }
        public TerminalServerStub Server { get; private set; }
        public IContainer Container { get; private set; }
        /// <summary>
        /// The same instance supplies the logger tags, the plug-in configurations and the Stop at
        /// disposal.
        /// </summary>
        private readonly FrontPlugin _frontPlugin = new FrontPlugin();
        /// <summary>
        /// Two host cancel causes with fresh ids; the tests compare the ids the cause service
        /// returns against these.
        /// </summary>
        public DeliveryCancelCause DeleteData { get; } = new DeliveryCancelCause { Id = Guid.NewGuid(), Name = "Удаление данных" };
        public DeliveryCancelCause Refused { get; } = new DeliveryCancelCause { Id = Guid.NewGuid(), Name = "Клиент отказался" };

        public async Task InitializeAsync()
        {
            // A new temp folder per run, so the configs and data saved by one run are never read
            // by another.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Host = new InMemoryHost
            {
                ApplicationVersion = "1.0",
                ConfigsDirectoryPath = Path.Combine(folder, "Configs"),
                DataStorageDirectoryPath = Path.Combine(folder, "Data"),
            };
            Host.Terminal.Id = Guid.NewGuid();
            Host.Terminal.Name = "Terminal 1";
            Host.Restaurant.Name = "Restaurant 1";
            Host.CancelCauses.AddRange(new[] { DeleteData, Refused });
            // Called only after the terminal, restaurant and causes above are set, so the context
            // is filled from a complete host.
            Host.FillPluginContext();
            Server = StartServer();
            // Set before the container is built, so anything that reads it while building or
            // resolving sees this server's URL.
            Environment.SetEnvironmentVariable("TERMINAL_SERVICE_SERVER", Server.Url);

            // Collects the subscriptions made by workers, handlers and payment processors.
            var subscription = new CompositeDisposable();
            var assembly = typeof(FrontPlugin).Assembly;
            // The chain builds the container, hands it to the WPF locator, sets the reactive
            // lifetime scope and then creates every type marked for precreation.
            Container = new ContainerBuilder()
                .AddIiko()
                .AddLogger(configure: () => new LoggerConfiguration().WriteTo.Sink(Logs), tagsFactory: _frontPlugin.GetTags)
                .AddAndRegisterWorkers(assembly, subscription)
                .AddAndRegisterHandlers(assembly, subscription)
                .AddGeneralConstantsService<GeneralConstantsService>()
                .RegisterScreens(assembly)
                .RegisterServices(assembly)
                .AddAndRegisterPaymentProcessors(assembly, subscription)
                .AddPluginConfigurations(_frontPlugin)
                .Build(ContainerBuildOptions.None)
                .SetContainerToLocator(Plugin.Sdk.Wpf.PluginContext.SetContainer)
                .SetReactiveLifetimeScope()
                .CreateAllWithPrecreationAttribute();

            Container.Resolve<IWidgetService>();
            Container.Resolve<ICauseService>().Start();
            Container.Resolve<IOrderService>().Start();
            Container.Resolve<INotificationService>().Start();
            // Task.Run runs the connection on a pool thread, so its awaits do not resume on the
            // test framework's context.
            await Task.Run(() => Container.Resolve<ITerminalService>().ConnectWithMqAsync());
        }

        public Task DisposeAsync()
        {
            _frontPlugin.Stop(Container);
            Container.Dispose();
            // The server goes last, after the container whose services talk to it.
            Server.Dispose();
            return Task.CompletedTask;
        }
    }

    public class PluginTests : IClassFixture<PluginFixture>
    {
        private readonly PluginFixture _f;

        public PluginTests(PluginFixture fixture) => _f = fixture;

        /// <summary>
        /// Sound is left off: under Mono the backslashes of the sound path do not split it, so the
        /// file is not found, and a missing file fails on a pool thread and ends the process.
        /// </summary>
        [Fact]
        public void Settings_AreSavedReadBack_AndSeenByNotifications()
        {
            var service = _f.Container.Resolve<BaseConfigurationService<PluginConfiguration>>();
            var notifications = _f.Container.Resolve<INotificationService>();
            var config = service.Load();
            // 10 is what the first load gives in a fresh configs folder.
            Assert.Equal(10, config.MinutesToChangeStatus);
            // With sound off, playing must not log any warning whose template starts with "Sound".
            notifications.SoundNotification(SoundType.New);
            Assert.False(_f.Logs.Has(LogEventLevel.Warning, e => e.MessageTemplate.Text.StartsWith("Sound")));

            config.MinutesToChangeStatus = 3;
            service.Save(config);

            // A second service over the same host with an empty cache reads the store again, so 3
            // proves the value was written and not only cached.
            var readBack = new PluginConfigurationService(_f.Host, new CachingService(), Log.Logger).Load();
            Assert.Equal(3, readBack.MinutesToChangeStatus);
            // Save keeps the saved object as the current one instead of a copy.
            Assert.Same(config, service.Get());
            // The private field is read by reflection to show that the notification service holds
            // the very object that was saved.
            var seen = typeof(NotificationService).GetField("_configuration", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Same(config, seen.GetValue(notifications));
        }

        /// <summary>
        /// A notification sent while the service is stopped is not scheduled, and one sent after
        /// a new Start is.
        /// </summary>
        [Fact]
        public void TerminalNotification_IsListedWithItsLevel_UntilItsLifetimeEnds()
        {
            var service = _f.Container.Resolve<INotificationService>();
            var terminal = _f.Container.Resolve<ITerminalService>();
            IReadOnlyCollection<NotificationDto> items = Array.Empty<NotificationDto>();
            // ToCollection publishes the whole list on every change, so items is replaced each
            // time rather than edited.
            using (service.NotificationListConnect().ToCollection().Subscribe(list => items = list))
            {
                // Pushed into the terminal service's subject, the way a notification from the
                // server arrives.
                terminal.Notifications.OnNext(new NotificationMessage { Title = "Soon", Message = "Order 1" });

                Eventually(() => items.Any(n => n.Title == "Soon"));
                var item = items.Single(n => n.Title == "Soon");
                // A message with no level set is listed as Information.
                Assert.Equal(NotificationLevel.Information, item.Level);
                Assert.False(string.IsNullOrEmpty(item.Create));
                // Waits up to 15 seconds for the item's lifetime to end and remove it.
                Eventually(() => items.All(n => n.Title != "Soon"), 15);

                service.Stop();
                terminal.Notifications.OnNext(new NotificationMessage { Title = "Stopped" });
                service.Start();
                terminal.Notifications.OnNext(new NotificationMessage { Title = "Restarted" });
                Eventually(() => items.All(n => n.Title != "Restarted"), 15);
                // "Stopped" is still listed after that wait, because its removal was never
                // scheduled.
                Assert.Contains(items, n => n.Title == "Stopped");
            }
        }

        [Fact]
        public void CancelCauses_GetVirtualOnes_LookUpByName_AndFollowTheHost()
        {
            var causes = _f.Container.Resolve<ICauseService>();
            // The host has no cause for the no-dish state yet, so the service adds a virtual one
            // carrying DeleteData's id.
            var noDish = causes.GetCancelCauseList().Single(c => c.NavigateTo == OrderViewState.NoDishCause);
            Assert.Equal(_f.DeleteData.Id, noDish.Id);
            Assert.True(noDish.IsVirtual);
            // The lookup matches on part of a name, so a fragment finds Refused.
            Assert.Equal(_f.Refused.Id, causes.GetCancelCause("отказался").Id);
            var other = causes.GetCancelCause("Другое");
            // A name with no host cause gives a virtual cause that keeps the asked name and
            // borrows DeleteData's id.
            Assert.Equal((_f.DeleteData.Id, "Другое", true), (other.Id, other.Name, other.IsVirtual));

            var hostNoDish = new DeliveryCancelCause { Id = Guid.NewGuid(), Name = "Нет блюда в наличии" };
            _f.Host.CancelCauses.Add(hostNoDish);
            // The Created event makes the service rebuild its list from the host.
            _f.Host.RaiseDeliveryCancelCauseChanged(EntityEventType.Created, hostNoDish);

            var list = causes.GetCancelCauseList();
            // After the rebuild the list holds only the three host causes, and none of them is
            // virtual.
            Assert.Equal(3, list.Count);
            Assert.Equal(OrderViewState.ChangeOrder, list.Single(c => c.Id == hostNoDish.Id).NavigateTo);
            Assert.DoesNotContain(list, c => c.IsVirtual);
        }

        [Fact]
        public void WidgetStop_PublishesTheStoppedTerminal()
        {
            using (var connection = new ConnectionFactory { HostName = "127.0.0.1" }.CreateConnection())
            using (var channel = connection.CreateModel())
            {
                // A durable fanout exchange, declared with the same name the terminal is published
                // to; the server-named queue bound to it gets a copy of every message.
                channel.ExchangeDeclare("Terminals", "fanout", true, false);
                var queue = channel.QueueDeclare().QueueName;
                channel.QueueBind(queue, "Terminals", string.Empty);

                // This leaves the widget stopped for any test that runs later.
                _f.Container.Resolve<IWidgetService>().Stop();

                BasicGetResult message = null;
                Eventually(() => (message = channel.BasicGet(queue, true)) != null);
                // A fanout exchange ignores the routing key, but the message still carries
                // "registrations".
                Assert.Equal("registrations", message.RoutingKey);
                var terminal = JObject.Parse(Encoding.UTF8.GetString(message.Body.ToArray()));
                Assert.False((bool)terminal["IsStarted"]);
                Assert.Equal(_f.Host.Terminal.Id, (Guid)terminal["Id"]);
                Assert.Equal(GeneralConstantsService.PluginName, (string)terminal["Plugin"]["Name"]);
            }
        }

        [Fact]
        public void HostOrderChanges_ReachTheOrderList_AndViewEventsCarryTheirValues()
        {
            var order = new DeliveryOrder { Id = Guid.NewGuid() };
            var events = new List<EntityOrderListEvent>();
            var views = new List<EntityPluginViewEvent<Resto.Front.Api.Data.Orders.IDeliveryOrder>>();
            // Both static subjects are subscribed before any event is raised, so no event is
            // missed.
            using (RxPluginEventHelper.ChangeOrderStatusEvent.Subscribe(events.Add))
            using (RxPluginEventHelper.ChangeOrderView.Subscribe(views.Add))
            {
                _f.Host.RaiseDeliveryOrderChanged(EntityEventType.Created, order);
                _f.Host.RaiseDeliveryOrderChanged(EntityEventType.Removed, order);
                var cause = new DeliveryCancelCauseDto { Name = "cause" };
                order.NavigateOrderView(OrderViewState.CauseComment, cause, 120, "comment");

                // Created arrives as Add and Removed as Remove, in the order they were raised.
                Assert.Equal("Add,Remove", string.Join(",", events.Select(e => e.EventType)));
                Assert.All(events, e => Assert.Equal(order.Id, e.OrderStatusInfo.OrderId));
                var view = views.Single();
                // The height is compared as 120d because the view event keeps it as a double.
                Assert.Equal((order, OrderViewState.CauseComment, cause, 120d, "comment"),
                    ((DeliveryOrder)view.Entity, view.State, view.CancelCause, view.Height, view.Comment));

                // After Stop, host updates no longer reach the order list, so the count stays 2;
                // the order service stays stopped for later tests.
                _f.Container.Resolve<IOrderService>().Stop();
                _f.Host.RaiseDeliveryOrderChanged(EntityEventType.Updated, order);
                Assert.Equal(2, events.Count);
            }
        }
    }
}
