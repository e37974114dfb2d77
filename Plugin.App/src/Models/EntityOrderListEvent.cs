using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Событие для блока списка заказов
    /// </summary>
    public class EntityOrderListEvent
    {
        /// <summary>
        /// Тип события
        /// </summary>
        public OrderListEventType EventType { get; set; }

        /// <summary>
        /// ID заказа
        /// </summary>
        public EntityOrderStatus OrderStatusInfo { get; set; }
    }
}
