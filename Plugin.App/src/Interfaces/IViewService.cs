namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Shows the plug-in's windows.
    /// </summary>
    public interface IViewService
    {
        void ShowWidget();
    }
}
