/*
 * Builds a fixed 320 by 240 window, titled with the plug-in's name and kept above other windows.
 */
using System.Windows;
using Plugin.App.Services;

namespace Plugin.App.Wpf.View.Widget
{
    /// <summary>
    /// The plug-in's widget window.
    /// </summary>
    public class WidgetView : Window
    {
        public WidgetView()
        {
            Title = GeneralConstantsService.PluginName;
            Width = 320;
            Height = 240;
            Topmost = true;
        }
    }
}
