using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Models.Terminals;
using TerminalService.SDK.RabbitMQ;

namespace TerminalService.SDK.Interfaces
{
    public interface ITerminalService
    {
        /// <summary>
        /// Raw task event payloads are pushed to subscribers as strings.
        /// </summary>
        ISubject<string> TaskEvents { get; set; }
        /// <summary>
        /// Service notifications are pushed to subscribers on this stream.
        /// </summary>
        ISubject<NotificationMessage> Notifications { get; set; }

        /// <summary>
        /// The bus client that <see cref="ConnectWithMqAsync"/> opened; null before it.
        /// </summary>
        IPubSub? MessageBusClient { get; }

        /// <summary>
        /// Get device attributes
        /// </summary>
        /// <returns></returns>
        List<KeyValuePair<string, string>> GetAttributes();

        /// <summary>
        ///     Update Attribute
        /// </summary>
        /// <param name="request">
        ///     Base update request data
        /// </param>
        /// <param name="cancellationToken">CancellationToken</param>
        Task UpdateAttributesAsync(List<KeyValuePair<string, string>> request, CancellationToken cancellationToken = default);

        /// <summary>
        ///     Task complete request
        /// </summary>
        /// <typeparam name="TResult">Any type ob TResult</typeparam>
        /// <param name="taskId">Task identifier</param>
        /// <param name="result">
        ///     Task complete request data
        /// </param>
        Task TaskCompleteAsync<TResult>(Guid taskId, TerminalTaskStatus terminalTaskStatus, TResult? result, string? filePath = null, CancellationToken cancellationToken = default) where TResult : class;

        /// <summary>
        ///     Initialize connecting to service
        /// </summary>
        /// <param name="terminalId">Terminal identifier</param>
        /// <param name="componentName">Component name registered in service</param>
        /// <returns>
        ///     Return opened ws connection for listening platform events
        /// </returns>
        Task<ConnectDTO> ConnectAsync(Guid terminalId, string componentName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Connects to the RabbitMQ and sets events, then perform <see cref="ConnectAsync"/>. 
        /// </summary>
        Task ConnectWithMqAsync();

        /// <summary>
        /// Subscribes to update configuration events and handles changes to the system configuration.
        /// </summary>
        /// <typeparam name="TConf">The type of the configuration to update.</typeparam>
        /// <param name="update">The action that represents the updated configuration.</param>
        void SubscribeUpdateConfiguration<TConf>(Action<TConf>? update);

        /// <summary>
        /// Subscribes to update configuration events and handles changes to the configuration values.
        /// </summary>
        /// <param name="update">The action to be executed when a configuration value is updated.</param>
        void SubscribeUpdateConfigurationValue(Action<KeyValuePair<string, object>>? update);

        /// <summary>
        /// Updates the configuration on the terminal.
        /// </summary>
        /// <typeparam name="TConfig">The type of the configuration object.</typeparam>
        /// <param name="config">Terminal Component Configuration.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        Task UpdateConfigAsync<TConfig>(TConfig config, CancellationToken cancellationToken = default) where TConfig: class;

        /// <summary>
        /// Registers a handler for tasks with the given method name; the payload is bound to
        /// TPayload.
        /// </summary>
        void OnTaskCreated<TPayload>(string methodName, Action<TerminalTask<TPayload>> handler) where TPayload : class;
    }
}
