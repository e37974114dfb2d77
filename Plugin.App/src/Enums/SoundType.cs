namespace Plugin.App.Enums
{
    /// <summary>
    /// Sounds played for notifications.
    /// </summary>
    public enum SoundType
    {
        New,
        Pending,
        Overdue
    }
}
