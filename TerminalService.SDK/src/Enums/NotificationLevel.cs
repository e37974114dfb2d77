namespace TerminalService.SDK.Enums
{
    /// <summary>
    /// Levels regarding notification
    /// </summary>
    public enum NotificationLevel
    {
        /// <summary>
        /// Information message
        /// </summary>
        Information,

        /// <summary>
        /// Warning message
        /// </summary>
        Warning,

        /// <summary>
        /// Error message
        /// </summary>
        Error,

        /// <summary>
        /// License related message
        /// </summary>
        License,

        /// <summary>
        /// Debug message
        /// </summary>
        Debug = 99,

        /// <summary>
        /// Critical message
        /// </summary>
        Critical,

        /// <summary>
        /// Message about something that waits
        /// </summary>
        Pending
    }
}
