namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Passes the host's delivery-order changes to the order list.
    /// </summary>
    public interface IOrderService
    {
        void Start();
        void Stop();
    }
}
