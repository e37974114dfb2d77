// Plays the point-of-sale front's part for the plug-in, and no more: it fills the host's plug-in
// context with the in-memory host, creates the plug-in, waits for Enter and disposes it.
// Windows only: the plug-in starts WPF, which does not run elsewhere. The server comes from
// TERMINAL_SERVICE_SERVER (for example http://127.0.0.1:5341).
using System;
using System.IO;
using FrontHost;

namespace PluginHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var folder = Path.Combine(Path.GetTempPath(), "plugin-host");
            var host = new InMemoryHost
            {
                ApplicationVersion = "1.0",
                ConfigsDirectoryPath = Path.Combine(folder, "Configs"),
                DataStorageDirectoryPath = Path.Combine(folder, "Data"),
            };
            host.Terminal.Id = Guid.NewGuid();
            host.Terminal.Name = "Example terminal";
            host.Restaurant.Name = "Example restaurant";
            host.FillPluginContext();

            var plugin = new Plugin.EntryPoint();
            Console.WriteLine("Plug-in started; press Enter to stop it.");
            Console.ReadLine();
            plugin.Dispose();
        }
    }
}
