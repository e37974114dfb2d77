using System;
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// A cancel reason offered when an order is cancelled.
    /// </summary>
    public class DeliveryCancelCauseDto
    {
        /// <summary>
        /// Id причины отмены заказа
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Название причины отмены заказа
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Причина отмены отображается в окне отмены
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Параметр указывающий на то, что это системная причина отмены
        /// </summary>
        public bool IsVirtual { get; set; }

        /// <summary>
        /// Открытие стропки заказа
        /// </summary>
        public OrderViewState NavigateTo { get; set; }
    }
}
