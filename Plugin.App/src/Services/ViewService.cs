using System.Windows;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.View.Widget;

namespace Plugin.App.Services
{
    public class ViewService : IViewService
    {
        /// <summary>
        /// Windows are made on the UI thread, so the widget is shown through the dispatcher.
        /// </summary>
        public void ShowWidget()
        {
            Application.Current?.Dispatcher.Invoke(() => new WidgetView().Show());
        }
    }
}
