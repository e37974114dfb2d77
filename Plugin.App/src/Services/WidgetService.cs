/*
 * Controls the plugin widget and its link to the terminal service's message bus. Start shows the
 * widget, reports it as active on ViewIsOrderChanged, pushes the saved configuration and
 * subscribes to configuration changes. StatusHandler then reacts to each changed value: it toggles
 * the widget when activePlugin flips and saves the rest. Stop marks the terminal stopped and
 * publishes it on the Terminals exchange, and Dispose calls Stop only while the terminal still
 * counts as started.
 */
using LazyCache;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Models.MQModel;
using Plugin.App.Wpf.View.Widget;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Extensions;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.RabbitMQ;
using TerminalService.SDK.RabbitMQ.Enums;
using TerminalService.SDK.RabbitMQ.Models;
using Terminal = Plugin.App.Models.MQModel.Terminal;
using Unit = System.Reactive.Unit;

namespace Plugin.App.Services
{
    public class WidgetService : IWidgetService, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IViewService _viewService;
        private readonly BaseConfigurationService<PluginConfiguration> _configurationService;
        private readonly ITerminalService _terminalService;
        private readonly CompositeDisposable _disposable;
        private readonly Terminal _terminal;
        /// <summary>
        /// Read from the terminal service on each use, so it can be null when no bus client exists;
        /// Stop guards for that.
        /// </summary>
        private IPubSub _client => _terminalService.MessageBusClient;
        private readonly ExchangeDeclareConfig _exchange;
        /// <summary>
        /// Tracks whether the widget is shown; StatusHandler compares incoming activePlugin values
        /// with it to skip repeat toggles.
        /// </summary>
        private bool IsActivated { get; set; }

        private readonly Random _random;

        public WidgetService(ILogger logger, IOperationService operationService, IViewService viewService,
            BaseConfigurationService<PluginConfiguration> configurationService, ITerminalService terminalService)
        {
            _logger = logger;
            _viewService = viewService;
            _configurationService = configurationService;
            _terminalService = terminalService;
            _disposable = new CompositeDisposable();
            _terminal = operationService.GetMqTerminal();
            _exchange = new ExchangeDeclareConfig("Terminals", ExchangeType.fanout);
            _random = new Random();
        }

        public void Start()
        {
            _viewService.ShowWidget();
            IsActivated = true;
            RxPluginEventHelper.ViewIsOrderChanged.OnNext(IsActivated);
            // Sends the locally stored configuration to the terminal service before subscribing to
            // its updates.
            _terminalService.UpdateConfigAsync(_configurationService.Load());
            _terminalService.SubscribeUpdateConfigurationValue(StatusHandler);
            // Only this subscription goes into _disposable and ends on Dispose; null messages are
            // logged as empty text.
            _terminalService.TaskEvents.Subscribe((string message) => { _logger?.Information(message ?? ""); })
                .DisposeWith(_disposable);
            _terminalService.SubscribeUpdateConfiguration<PluginConfiguration>(_configurationService.Save);
            // Set last, so Dispose calls Stop only once Start has run this far.
            _terminal.IsStarted = true;
        }

        /// <summary>
        /// Менялка Активности плагина донор-акцептор.
        /// </summary>
        private void StatusHandler(KeyValuePair<string, object> value)
        {
            // Only the activePlugin key, matched ignoring case, with a bool value toggles the
            // widget; all other keys fall through to the save below.
            if (string.Equals(value.Key, "activePlugin", StringComparison.CurrentCultureIgnoreCase))
                if (value.Value is bool data)
                {
                    _logger?.Information($"[D] Initialize dish list. Count position - {_random.Next(0, data.GetHashCode())}");
                    // Every matching value is broadcast, even one that repeats the current state.
                    RxPluginEventHelper.ViewIsOrderChanged.OnNext(data);
                    
                    // A repeat value returns here, before the save at the end, so nothing is
                    // persisted for it.
                    if (IsActivated == data)
                        return;

                    if (data)
                    {
                        _viewService.ShowWidget();
                        IsActivated = data;
                    }
                    else
                    {
                        // Window access has to run on the UI thread; Invoke blocks until the close
                        // has run, and with no Application nothing closes and IsActivated stays
                        // unchanged.
                        Application.Current?.Dispatcher.Invoke(() =>
                        {
                            Application.Current?.Windows.Cast<Window>()
                                .FirstOrDefault(q => q.GetType() == typeof(WidgetView))?.Close();
                            IsActivated = data;
                        });
                    }
                }

            // Merges the single changed key into the loaded configuration and writes it back.
            _configurationService.Save(_configurationService.Load()
                .ApplyDiffValue(value));
        }

        public void Stop()
        {
            _terminal.IsStarted = false;
            // With no bus client nothing is published, yet IsStarted is already false.
            _client?.Publish(p =>
            {
                p.Exchange = _exchange;
                p.RouteKey = "registrations";
            }, _terminal);
        }

        ~WidgetService()
        {
            Dispose();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            // FrontPlugin.Stop has already published the stop; the bus may be disposed by now.
            if (_terminal.IsStarted == true)
                Stop();
            // Ends the task-event log subscription made in Start.
            _disposable?.Dispose();
        }
    }
}
