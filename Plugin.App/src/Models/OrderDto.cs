using System;
using Plugin.App.Enums;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Models
{
    /// <summary>
    /// Класс для работы с заказом
    /// </summary>
    public class OrderDto
    {
        /// <summary>
        /// Id заказа
        /// </summary>
        public Guid OrderId { get; set; }

        /// <summary>
        /// IDeliveryOrder
        /// </summary>
        public IDeliveryOrder Order { get; set; }

        /// <summary>
        /// Текущий статус заказа
        /// </summary>
        public OrderViewState State { get; set; }

        /// <summary>
        /// Роль для блока с описанием заказа
        /// </summary>
        public object OrderVM { get; set; }
    }
}
