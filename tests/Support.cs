/*
 * LogSink keeps log events where tests can query them. StartServer runs the terminal server on a
 * free loopback port, wired to the local broker with the broker's guest defaults. Eventually polls
 * a condition until it holds or its time runs out.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using TerminalServer;
using TerminalService.SDK.Models.Terminals;

namespace Backend.Tests
{
    /// <summary>
    /// Keeps the log events of the code under test.
    /// </summary>
    public class LogSink : ILogEventSink
    {
        /// <summary>
        /// A concurrent queue, because events are emitted on pool threads while a test reads them.
        /// </summary>
        public ConcurrentQueue<LogEvent> Events { get; } = new ConcurrentQueue<LogEvent>();

        public void Emit(LogEvent logEvent) => Events.Enqueue(logEvent);

        /// <summary>
        /// Verbose as minimum, so every level reaches the sink.
        /// </summary>
        public ILogger CreateLogger() => new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(this).CreateLogger();

        public bool Has(LogEventLevel level, Func<LogEvent, bool> match) =>
            Events.Any(e => e.Level == level && match(e));
    }

    public static class Support
    {
        /// <summary>
        /// The stand-in terminal server on a free port of this machine, with the local broker.
        /// </summary>
        public static TerminalServerStub StartServer()
        {
            // Port 0 lets the system choose a free port; it is read and released again for the
            // server to bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new TerminalServerStub(port, new RabbitMqConfig
            {
                Host = "127.0.0.1", Port = 5672, User = "guest", Password = "guest", Vhost = "/"
            });
            server.Start();
            return server;
        }

        public static void Eventually(Func<bool> condition, int seconds = 10)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            // A condition already true returns at once; otherwise it is checked every 50 ms and
            // throws once the deadline passes (10 seconds by default).
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                    throw new TimeoutException("The condition did not come true in time.");
                Thread.Sleep(50);
            }
        }
    }
}
