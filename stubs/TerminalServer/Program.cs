// Starts the stand-in terminal-management server (see TerminalServerStub.cs):
//   TerminalServer [port] [broker host] [broker port]   (defaults: 5341 127.0.0.1 5672, guest/guest)
using System;
using System.Threading;
using TerminalService.SDK.Models.Terminals;

namespace TerminalServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 5341;
            var broker = new RabbitMqConfig
            {
                Host = args.Length > 1 ? args[1] : "127.0.0.1",
                Port = args.Length > 2 ? int.Parse(args[2]) : 5672,
                User = "guest",
                Password = "guest",
                Vhost = "/",
            };
            var server = new TerminalServerStub(port, broker);
            server.Start();
            Console.WriteLine($"Terminal server stand-in listening on {server.Url}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
