namespace Plugin.App.Wpf.Resources.Localization
{
    /// <summary>
    /// Words of the widget that are looked for in the host's cancel causes.
    /// </summary>
    public static class Widget
    {
        /// <summary>
        /// Cause: the dish is not available.
        /// </summary>
        public static string CauseNoDish => "Нет блюда";

        /// <summary>
        /// Cause whose id the virtual causes take.
        /// </summary>
        public static string DeleteData => "Удаление данных";
    }
}
