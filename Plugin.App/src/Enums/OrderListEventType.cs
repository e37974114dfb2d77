namespace Plugin.App.Enums
{
    /// <summary>
    /// What happened to an order in the order list.
    /// </summary>
    public enum OrderListEventType
    {
        Add,
        Update,
        Remove
    }
}
