using System;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;
using Plugin.App.Enums;
using ReactiveUI;
using Resto.Front.Api.Data.Organization;
using ReactiveUI.Fody.Helpers;

namespace Plugin.App.Models
{
    /// <summary>
    /// Bindable delivery order shown in the widget; every property raises change notifications.
    /// </summary>
    public class OrderModel : ReactiveObject
    {
        /// <summary>
        /// Статус заказа доставки
        /// </summary>
        [Reactive]
        public DeliveryOrderStatus Status { get; set; }

        /// <summary>
        /// Сумма заказа
        /// </summary>
        [Reactive]
        public decimal OrderSum { get; set; }

        /// <summary>
        /// Заказ оплачен
        /// </summary>
        [Reactive]
        public bool IsPaymentOrder { get; set; }

        /// <summary>
        /// Тип доставки (доставка/предзаказ/самовывоз)
        /// </summary>
        [Reactive]
        public OrderServiceTypes DeliveryType { get; set; }

        /// <summary>
        /// Источник заказа
        /// </summary>
        [Reactive]
        public Uri DeliverySource { get; set; }

        /// <summary>
        /// Курьер ресторана
        /// </summary>
        [Reactive]
        public bool IsOwnDelivery { get; set; }

        /// <summary>
        /// Дата создания заказа
        /// </summary>
        [Reactive]
        public DateTime CreateTimeOrder { get; set; }

        /// <summary>
        /// Зона доставки
        /// </summary>
        [Reactive]
        public string DeliveryZone { get; set; }

        /// <summary>
        /// Примечание к заказу
        /// </summary>
        [Reactive]
        public string Comment { get; set; }

        /// <summary>
        /// Номер заказа
        /// </summary>
        [Reactive]
        public int OrderNumber { get; set; }

        /// <summary>
        /// Прошложе время от создания
        /// </summary>
        [Reactive]
        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Step, in minutes, by which the transfer time is changed; matches the StepTimeTransfer
        /// settings.
        /// </summary>
        [Reactive]
        public int StepTimeTransfer { get; set; }

        /// <summary>
        /// ID заказа
        /// </summary>
        [Reactive]
        public Guid OrderId { get; set; }

        /// <summary>
        /// Список блюд в заказе
        /// </summary>
        [Reactive]
        public ObservableCollection<OrderDishDto> DishList { get; set; }

        /// <summary>
        /// Время передачи заказа
        /// </summary>
        [Reactive]
        public TimeSpan TimeTransfer { get; set; }

        /// <summary>
        /// Планируемое время доставки
        /// </summary>
        [Reactive]
        public DateTime ExpectedDeliverTime { get; set; }

        /// <summary>
        /// DishList starts empty rather than null, so bindings can add items straight away.
        /// </summary>
        public OrderModel()
        {
            DishList = new ObservableCollection<OrderDishDto>();
        }
    }
}
