using System.Reactive.Subjects;

namespace Plugin.App.Helpers
{
    /// <summary>
    /// Widget open and closed notifications.
    /// </summary>
    public static class RxWindowHelper
    {
        /// <summary>
        /// Показывает загружен ли виджет или нет
        /// </summary>
        public static readonly ISubject<bool> WidgetOpenStatus = new Subject<bool>();

    }
}
