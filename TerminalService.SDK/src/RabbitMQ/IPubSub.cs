using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TerminalService.SDK.RabbitMQ.Models;

namespace TerminalService.SDK.RabbitMQ
{
    /// <summary>
    /// Publish \ Subscribe pattern.
    /// </summary>
    public interface IPubSub
    {
        /// <summary>
        /// Publish message to endpoint.
        /// </summary>
        /// <typeparam name="T">
        /// Any type to send.
        /// </typeparam>
        /// <param name="property">
        /// Publish properties.
        /// </param>
        /// <param name="message">
        /// Data.
        /// </param>
        /// <param name="headers">
        /// RabbitMQ Message headers.
        /// </param>
        void Publish<T>(System.Action<PublishProperty> property, T message, IDictionary<string, object> headers = null);


        /// <summary>
        /// Asynchronous counterpart of Publish, with the same properties, message and optional
        /// headers, plus a cancellation token.
        /// </summary>
        Task PublishAsync<T>(
            System.Action<PublishProperty> property,
            T message,
            IDictionary<string, object> headers = null,
            CancellationToken token = default);

        /// <summary>
        /// Subscribe event in endpoint.
        /// </summary>
        /// <typeparam name="T">
        /// Any type to receive.
        /// </typeparam>
        /// <param name="property">
        /// Subscribe properties.
        /// </param>
        /// <param name="onMessage">
        /// Data.
        /// </param>
        void Subscribe<T>(System.Action<SubscribeProperty> property, System.Action<IMessage<T>> onMessage);
    }
}
