namespace Plugin.App.Enums
{
    /// <summary>
    /// Status of a delivery order in the widget.
    /// </summary>
    public enum DeliveryOrderStatus
    {
        New
    }
}
