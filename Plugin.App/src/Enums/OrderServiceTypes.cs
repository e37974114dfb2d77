namespace Plugin.App.Enums
{
    /// <summary>
    /// Kind of delivery: delivery, preorder or pickup.
    /// </summary>
    public enum OrderServiceTypes
    {
        Delivery,
        Preorder,
        Pickup
    }
}
