using System;
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Pairs an order with a delivery status; a null status is allowed.
    /// </summary>
    public class EntityOrderStatus
    {
        /// <summary>
        /// ID заказа
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// Доставочный статус заказа
        /// </summary>
        public DeliveryOrderStatus? Status { get; set; }
    }
}
