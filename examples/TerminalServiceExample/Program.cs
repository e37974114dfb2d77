// What a component does with the library: TerminalServiceExample [server] (default http://127.0.0.1:5341).
// It reports its attributes, listens to notifications, config values and tasks, completes each
// task, connects over the bus, pushes its config and prints what arrives until it is stopped.
using System;
using System.Threading;
using Autofac;
using Newtonsoft.Json.Linq;
using Serilog;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Interfaces;

namespace TerminalServiceExample
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var builder = new ContainerBuilder();
            builder.RegisterInstance<ILogger>(new LoggerConfiguration().WriteTo.Console().CreateLogger());
            builder.AddTerminalService(conf =>
            {
                conf.Server = args.Length > 0 ? args[0] : "http://127.0.0.1:5341";
                conf.ComponentKey = "example-component";
                conf.ComponentToken = "example-token";
                conf.Attributes["Example.Attribute"] = "example value";
            });
            var terminalService = builder.Build().Resolve<ITerminalService>();

            terminalService.UpdateAttributesAsync(terminalService.GetAttributes()).Wait();
            terminalService.Notifications.Subscribe(n => Console.WriteLine($"Notification [{n.Level}] {n.Title}: {n.Message}"));
            terminalService.SubscribeUpdateConfigurationValue(value => Console.WriteLine($"Config value {value.Key} = {value.Value}"));
            terminalService.OnTaskCreated<JObject>(TaskMethod.CreateTask.GetValue(), task =>
            {
                Console.WriteLine($"Task {task.Id}: {task.Payload}");
                terminalService.TaskCompleteAsync(task.Id, TerminalTaskStatus.Success, new { Done = true }).Wait();
            });

            terminalService.ConnectWithMqAsync().Wait();
            terminalService.UpdateConfigAsync(new { Greeting = "hello" }).Wait();
            Console.WriteLine("Connected; waiting for messages.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
