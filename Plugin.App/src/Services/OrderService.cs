/*
 * Start subscribes to the host's delivery-order changes and turns each change into an order-list
 * event on the order's id. Created maps to Add, Removed maps to Remove, and any other event type,
 * such as Updated, maps to Update; Stop ends the subscription.
 */
using System;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Common;

namespace Plugin.App.Services
{
    /// <summary>
    /// Each delivery-order change that the host announces becomes an order-list event.
    /// </summary>
    public class OrderService : IOrderService
    {
        private readonly Resto.Front.Api.INotificationService _notificationService;
        /// <summary>
        /// Null until Start runs, so calling Stop first does nothing because of the
        /// null-conditional call.
        /// </summary>
        private IDisposable _subscription;

        public OrderService(Resto.Front.Api.INotificationService notificationService)
        {
            _notificationService = notificationService;
        }

        public void Start()
        {
            _subscription = _notificationService.DeliveryOrderChanged.Subscribe(args =>
                args.Entity.Id.ChangeOrderStatus(args.EventType == EntityEventType.Created
                    ? OrderListEventType.Add
                    : args.EventType == EntityEventType.Removed ? OrderListEventType.Remove : OrderListEventType.Update));
        }

        public void Stop()
        {
            _subscription?.Dispose();
        }
    }
}
