/*
 * Immutable event passed on RxPluginEventHelper.ChangeOrderView: the entity to show and the view
 * state to go to, plus an optional cancel cause, fixed height and comment, all set once by the
 * constructor.
 */
using Plugin.App.Enums;

namespace Plugin.App.Models
{
    /// <summary>
    /// Событие для блока навигации заказов
    /// </summary>
    public readonly struct EntityPluginViewEvent<T> where T : class
    {
        public T Entity { get; }
        public OrderViewState State { get; }
        public DeliveryCancelCauseDto CancelCause { get; }
        public double Height { get; }
        public string Comment { get; }

        public EntityPluginViewEvent(T entity, OrderViewState state, DeliveryCancelCauseDto cancelCause, double height,
            string comment)
        {
            Entity = entity;
            State = state;
            CancelCause = cancelCause;
            Height = height;
            Comment = comment;
        }
    }
}
