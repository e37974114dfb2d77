using Plugin.App.Extensions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;

namespace Plugin.App.Models
{
    /// <summary>
    /// Dish row in an order; every property raises change notifications for binding.
    /// </summary>
    public class OrderDishDto : ReactiveObject
    {
        /// <summary>
        /// Id of this position in the order, distinct from ProductId.
        /// </summary>
        [Reactive]
        public Guid PositionId { get; set; }

        /// <summary>
        /// Id блюда
        /// </summary>
        [Reactive]
        public Guid ProductId { get; set; }

        /// <summary>
        /// Выбрано ли блюдо
        /// </summary>
        [Reactive]
        public bool IsCheckedDish { get; set; }

        /// <summary>
        /// Название блюда
        /// </summary>
        [Reactive]
        public string NameDish { get; set; }

        /// <summary>
        /// Модификации позиции(модификаторы дочерней позиции)
        /// </summary>
        [Reactive]
        public string Modifications { get; set; }

        /// <summary>
        /// Количество блюда
        /// </summary>
        [Reactive]
        public decimal Count { get; set; }

        /// <summary>
        /// Единица измерения
        /// </summary>
        [Reactive]
        public string MeasuringUnitName { get; set; }

        /// <summary>
        /// Цена блюда
        /// </summary>
        [Reactive]
        public decimal Price { get; set; }

        /// <summary>
        /// Суммарная стоимость
        /// </summary>
        [Reactive]
        public decimal ResultSum { get; set; }
    }
}
