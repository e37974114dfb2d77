using System;
using System.Reactive.Subjects;
using Plugin.App.Enums;
using Plugin.App.Models;
using Resto.Front.Api.Data.Orders;

namespace Plugin.App.Helpers
{
    /// <summary>
    /// Process-wide event streams shared between the widget and its views.
    /// </summary>
    public static class RxPluginEventHelper
    {
        //Обработка событий для блока навигации заказов
        public static readonly ISubject<EntityPluginViewEvent<IDeliveryOrder>> ChangeOrderView =
            new Subject<EntityPluginViewEvent<IDeliveryOrder>>();
        /// <summary>
        /// Обработка событий для блока списка заказов зависит от действия
        /// </summary>
        public static readonly ISubject<EntityOrderListEvent> ChangeOrderStatusEvent =
            new Subject<EntityOrderListEvent>();

        /// <summary>
        /// Показывает загружен ли виджет или нет
        /// </summary>
        public static readonly ISubject<bool> ViewIsOrderChanged =
            new BehaviorSubject<bool>(false);

        /// <summary>
        /// Order status pushed to the widget button.
        /// </summary>
        public static readonly ISubject<DeliveryOrderStatus> StatusToWidgetButton = new Subject<DeliveryOrderStatus>();

        /// <summary>
        /// Обработка событий для Виджета
        /// </summary>
        public static void StatusButton(DeliveryOrderStatus deliveryOrderStatus)
        {
            StatusToWidgetButton.OnNext(deliveryOrderStatus);
        }

        /// <summary>
        /// Обработка событий для блока заказа
        /// </summary>
        /// <param name="eventType">Событие обновления</param>
        public static void ChangeOrderStatus(this Guid orderId, OrderListEventType eventType,
            DeliveryOrderStatus? status = DeliveryOrderStatus.New)
        {
            ChangeOrderStatusEvent.OnNext(new EntityOrderListEvent
            {
                OrderStatusInfo = new EntityOrderStatus
                {
                    OrderId = orderId,
                    Status = status,
                },
                EventType = eventType
            });
        }

        /// <summary>
        /// Обработка событий для навигации вида
        /// </summary>
        /// <param name="height">Жестко задаваемый параметр высоты</param>
        /// <param name="comment">Комментарий</param>
        public static void NavigateOrderView(this IDeliveryOrder order, OrderViewState state,
            DeliveryCancelCauseDto cancelCause = null, double height = 0, string comment = null)
        {
            ChangeOrderView.OnNext(new EntityPluginViewEvent<IDeliveryOrder>(order, state, cancelCause, height, comment));
        }
    }
}
