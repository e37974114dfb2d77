namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Shows the widget and reports the terminal's state.
    /// </summary>
    public interface IWidgetService
    {
        void Start();
        void Stop();
    }
}
