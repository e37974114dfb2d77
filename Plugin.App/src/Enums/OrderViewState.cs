namespace Plugin.App.Enums
{
    /// <summary>
    /// Which view of an order the widget navigates to.
    /// </summary>
    public enum OrderViewState
    {
        ChangeOrder,
        DeliveryCancel,
        CauseComment,
        NoDishCause
    }
}
