// Starts the stand-in terminal-management server (see TerminalServerStub.cs):
//   TerminalServer [port]   (default 5341; the broker is this machine's, guest/guest on 5672)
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
                Host = "127.0.0.1",
                Port = 5672,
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
