// Stand-in for the WPF part of the maker's plug-in SDK (see Sdk.cs): the container kept for the
// plug-in's views, and a WPF application for the plug-in's windows when the host has none.
using System.Threading;
using System.Windows;
using Autofac;

namespace Plugin.Sdk.Wpf
{
    public static class PluginContext
    {
        public static IContainer Container { get; private set; }

        public static void SetContainer(IContainer container) => Container = container;
    }
}

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Starts a WPF application with its dispatcher on a thread of its own when
        /// <paramref name="application"/> is null.
        /// </summary>
        public static void Initialize(Application application)
        {
            if (application != null)
                return;

            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                    app.Startup += (sender, args) => started.Set();
                    app.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }
        }
    }
}
