namespace TerminalService.SDK.RabbitMQ
{
    /// <summary>
    /// Service to serialize/deserialize message.
    /// </summary>
    public interface ISerializerService
    {
        /// <summary>
        /// Deserialize message body.
        /// </summary>
        /// <typeparam name="T">
        /// Any type.
        /// </typeparam>
        /// <param name="data">
        /// Message.
        /// </param>
        /// <returns>
        /// Return <typeparamref name="T"/>.
        /// </returns>
        T Deserialize<T>(byte[] data);

        /// <summary>
        /// Serialize object.
        /// </summary>
        /// <typeparam name="T">
        /// Any type.
        /// </typeparam>
        /// <param name="data">
        /// Message.
        /// </param>
        /// <returns>
        /// Return serialized data.
        /// </returns>
        byte[] Serialize<T>(T data);
    }
}
