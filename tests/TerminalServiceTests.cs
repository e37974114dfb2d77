/*
 * Runs the SDK terminal service against the local terminal server and broker. TerminalFixture
 * builds the service once and subscribes queues to its notifications, config updates and task
 * handlers. It then stores a config and posts a pending task, both before connecting, so that the
 * connect reply must carry them. The tests read those queues and what the server recorded:
 * attributes, configs keyed by terminal and component, and task results. Messages are posted as
 * single-quoted JSON, which Json.NET reads. Results arrive asynchronously, so the tests wait with
 * Eventually.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Autofac;
using Newtonsoft.Json.Linq;
using RabbitMQ.Client;
using Serilog;
using Serilog.Events;
using TerminalServer;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.Models.Terminals;
using Xunit;
using static Backend.Tests.Support;

namespace Backend.Tests
{
    /// <summary>
    /// The config type stored for the component; its Text is checked after it goes to the server
    /// and comes back.
    /// </summary>
    public class Greeting
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// One terminal service as AddTerminalService builds it, connected once: the location lookup
    /// cannot be reached here.
    /// </summary>
    public class TerminalFixture : IAsyncLifetime
    {
        /// <summary>
        /// The server keeps configs under "terminal/component" and the broker routes on
        /// "terminal-component".
        /// </summary>
        public const string Component = "tests-component";
        public LogSink Logs { get; } = new LogSink();
        public TerminalServerStub Server { get; private set; }
        public IContainer Container { get; private set; }
        public ITerminalService Service { get; private set; }
        public Guid TerminalId { get; private set; }
        public List<KeyValuePair<string, string>> Attributes { get; private set; }
        public ConnectDTO Connect { get; private set; }
        public TimeSpan ConnectTime { get; private set; }
        /// <summary>
        /// PendingTasks gets tasks of "pending-method", which the connect reply delivers; Tasks
        /// gets those posted later.
        /// </summary>
        public ConcurrentQueue<TerminalTask<JObject>> PendingTasks { get; } = new ConcurrentQueue<TerminalTask<JObject>>();
        public ConcurrentQueue<TerminalTask<JObject>> Tasks { get; } = new ConcurrentQueue<TerminalTask<JObject>>();
        public ConcurrentQueue<NotificationMessage> Notifications { get; } = new ConcurrentQueue<NotificationMessage>();
        public ConcurrentQueue<KeyValuePair<string, object>> Values { get; } = new ConcurrentQueue<KeyValuePair<string, object>>();
        public ConcurrentQueue<Greeting> Configs { get; } = new ConcurrentQueue<Greeting>();

        public async Task InitializeAsync()
        {
            Server = StartServer();
            var builder = new ContainerBuilder();
            builder.RegisterInstance(Logs.CreateLogger());
            builder.AddTerminalService(conf =>
            {
                conf.Server = Server.Url;
                conf.ComponentKey = Component;
                conf.ComponentToken = "token";
                conf.UseDefaultAttributes = true;
                // One attribute of its own next to the default ones.
                conf.Attributes["Test.Attribute"] = "value";
            });
            Container = builder.Build();
            Service = Container.Resolve<ITerminalService>();
            TerminalId = Container.Resolve<IDeviceService>().TryGetDeviceGuid();

            // Every subscription is made before connecting, so tasks and messages delivered during
            // the connect are caught.
            Service.Notifications.Subscribe(Notifications.Enqueue);
            Service.SubscribeUpdateConfigurationValue(Values.Enqueue);
            Service.SubscribeUpdateConfiguration<Greeting>(Configs.Enqueue);
            Service.OnTaskCreated<JObject>("pending-method", PendingTasks.Enqueue);
            Service.OnTaskCreated<JObject>(TaskMethod.CreateTask.GetValue(), task =>
            {
                Tasks.Enqueue(task);
                // Completes each task inside its handler with {Done:true}; Wait blocks until the
                // result has been sent.
                Service.TaskCompleteAsync(task.Id, TerminalTaskStatus.Success, new { Done = true }).Wait();
            });

            // Stored before connecting, so the connect reply carries it.
            await Service.UpdateConfigAsync(new Greeting { Text = "hello" });
            // Posted before connecting, so the task is among the open tasks the connect returns.
            Server.PostMessage(TerminalId, Component, "{'method':'create_task','data':{'method':'pending-method'}}");
            // Attributes, connect and bus connection run at the same time; ConnectTime runs from
            // here until ConnectAsync returns.
            var attributes = Task.Run(() => Service.GetAttributes());
            var watch = Stopwatch.StartNew();
            var connect = Task.Run(async () =>
            {
                var dto = await Service.ConnectAsync(TerminalId, Component);
                ConnectTime = watch.Elapsed;
                return dto;
            });
            await Task.Run(() => Service.ConnectWithMqAsync());
            Attributes = await attributes;
            Connect = await connect;
            // Sends the attributes read above, so the server's record matches them exactly.
            await Service.UpdateAttributesAsync(Attributes);
        }

        /// <summary>
        /// Returns the task id that the server's reply carries in data.id.
        /// </summary>
        public Guid Post(string json) => (Guid)JObject.Parse(Server.PostMessage(TerminalId, Component, json))["data"]["id"];

        public Task DisposeAsync()
        {
            Container.Dispose();
            Server.Dispose();
            return Task.CompletedTask;
        }
    }

    public class TerminalServiceTests : IClassFixture<TerminalFixture>
    {
        private readonly TerminalFixture _f;

        public TerminalServiceTests(TerminalFixture fixture) => _f = fixture;

        private static KeyValuePair<string, string> Pair(string key, string value) => new KeyValuePair<string, string>(key, value);

        [Fact]
        public void AddTerminalService_GivesOneServiceNamedAfterTheDevice()
        {
            Assert.Same(_f.Service, _f.Container.Resolve<ITerminalService>());
            Assert.NotEqual(Guid.Empty, _f.TerminalId);
            Assert.Equal(_f.TerminalId, _f.Container.Resolve<IDeviceService>().TryGetDeviceGuid());
        }

        [Fact]
        public void Attributes_WithDeviceIdAndOwnAttributes_ReachTheServer()
        {
            Assert.Contains(Pair("Test.Attribute", "value"), _f.Attributes);
            Assert.Contains(Pair("Device.DeviceGuid", _f.TerminalId.ToString()), _f.Attributes);
            // The location cannot be looked up here, so the latitude is "NaN".
            Assert.Contains(Pair("Device.Coordinates.Latitude", "NaN"), _f.Attributes);
            Assert.Equal(_f.Attributes, _f.Server.Attributes[_f.TerminalId]);
        }

        [Fact]
        public void Connect_ReturnsTheBusTheStoredConfigAndOpenTasks()
        {
            Assert.Equal("127.0.0.1", _f.Connect.RabbitMqConfig.Host);
            Assert.Equal(5672, _f.Connect.RabbitMqConfig.Port);
            Assert.Equal("hello", (string)((JObject)_f.Connect.Config.Data)["Text"]);
            // The task posted before connecting is still InProcess in the reply.
            Assert.Contains(_f.Connect.Tasks, task => task.Method == "pending-method" && task.Status == TerminalTaskStatus.InProcess);
            Assert.True(_f.ConnectTime < TimeSpan.FromSeconds(30), $"connect took {_f.ConnectTime}");
        }

        [Fact]
        public void UpdateConfig_IsStoredForTheComponent()
        {
            // The config is stored under "terminal/component".
            var config = _f.Server.Configs[$"{_f.TerminalId}/{TerminalFixture.Component}"];
            Assert.Equal("hello", (string)((JObject)config.Data)["Text"]);
        }

        [Fact]
        public void PendingTasksFromConnect_ReachTheirHandler()
        {
            Eventually(() => _f.PendingTasks.Any(task => task.Method == "pending-method"));
        }

        [Fact]
        public void Task_ReachesItsHandler_AndIsCompleted()
        {
            var id = _f.Post("{'method':'create_task','data':{'method':'create_task','payload':{'n':1}}}");

            Eventually(() => _f.Server.TaskResults.ContainsKey(id));
            Assert.Equal(1, (int)_f.Tasks.Single(task => task.Id == id).Payload["n"]);
            Assert.Equal("Success", _f.Server.TaskResults[id].Status);
            // The result object is stored as compact JSON.
            Assert.Equal("{\"Done\":true}", _f.Server.TaskResults[id].Result);
        }

        [Fact]
        public void ExpiredTask_IsFailed_AndNotHandled()
        {
            // Created two hours earlier, beyond its relative expiration of 60, so it fails without
            // reaching the handler.
            var createdAt = DateTimeOffset.Now.AddHours(-2).ToString("o");
            var id = _f.Post("{'method':'create_task','data':{'method':'create_task','relative_expiration':60,'created_at':'" + createdAt + "'}}");

            Eventually(() => _f.Server.TaskResults.ContainsKey(id));
            Assert.Equal("Failed", _f.Server.TaskResults[id].Status);
            Assert.Contains("expired", _f.Server.TaskResults[id].Result);
            Assert.DoesNotContain(_f.Tasks, task => task.Id == id);
        }

        [Fact]
        public void NotificationTask_ReachesNotifications()
        {
            // The numeric Level 2 is read as NotificationLevel.Error.
            _f.Post("{'method':'create_task','data':{'method':'notification_task','payload':{'Title':'Stock','Message':'Low','Level':2}}}");

            Eventually(() => _f.Notifications.Any(n => n.Title == "Stock"));
            Assert.Equal(NotificationLevel.Error, _f.Notifications.Single(n => n.Title == "Stock").Level);
        }

        [Fact]
        public void UpdateConfigValues_OneOrAList_ReachTheirSubscriber()
        {
            _f.Post("{'method':'create_task','data':{'method':'update_config','payload':{'Key':'one','Value':1}}}");
            _f.Post("{'method':'create_task','data':{'method':'update_config','payload':[{'Key':'two','Value':true},{'Key':'three','Value':'x'}]}}");

            Eventually(() => _f.Values.Any(v => v.Key == "three"));
            // A JSON integer arrives as long, hence 1L.
            Assert.Equal(1L, _f.Values.Single(v => v.Key == "one").Value);
            Assert.Equal(true, _f.Values.Single(v => v.Key == "two").Value);
        }

        [Fact]
        public void WholeConfig_ReachesItsSubscriber()
        {
            // A whole config sent as a direct message, keyed by the component name, not wrapped in
            // a task.
            _f.Server.PostMessage(_f.TerminalId, TerminalFixture.Component,
                "{'method':'update_config','data':{'key':'tests-component','data':{'Text':'remote'}}}");

            Eventually(() => _f.Configs.Any(c => c.Text == "remote"));
        }

        [Fact]
        public void MessageThatIsNotJson_IsLoggedAndDropped()
        {
            using (var connection = new ConnectionFactory { HostName = "127.0.0.1" }.CreateConnection())
            using (var channel = connection.CreateModel())
                channel.BasicPublish("String", $"{_f.TerminalId}-{TerminalFixture.Component}", null, Encoding.UTF8.GetBytes("not json"));
            // A later notification must still arrive, which shows the consumer kept running after
            // logging the bad message.
            _f.Post("{'method':'create_task','data':{'method':'notification_task','payload':{'Title':'After'}}}");

            Eventually(() => _f.Notifications.Any(n => n.Title == "After"));
            Assert.True(_f.Logs.Has(LogEventLevel.Error, e => e.Exception is Newtonsoft.Json.JsonReaderException));
        }

        [Fact]
        public async Task TaskComplete_SendsTheResultFile()
        {
            var id = Guid.NewGuid();
            var file = Path.Combine(Path.GetTempPath(), $"{id}.txt");
            File.WriteAllText(file, "file body");

            // With a file path, the file's name and content are sent along with the result.
            await _f.Service.TaskCompleteAsync(id, TerminalTaskStatus.Success, new { Files = 1 }, file);

            Assert.Equal($"{id}.txt", _f.Server.TaskResults[id].FileName);
            Assert.Equal("file body", _f.Server.TaskResults[id].FileContent);
        }
    }
}
