/*
 * Collects notifications from callers and from the terminal service's notification stream into a
 * keyed cache that views can subscribe to through NotificationListConnect, and removes each one
 * after a lifetime set by its level. SendNotification builds a DTO with a new Guid, adds it to the
 * cache and pushes it onto NotificationEvent. Start subscribes to that subject and, once the
 * level's delay has passed, removes the item if it is still cached. SoundNotification plays a WAV
 * file chosen by sound type when the current configuration enables sound, and Stop cancels the
 * expiry subscription.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using DynamicData;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Models.Notification;
using Plugin.Sdk.Services;
using ReactiveUI;
using Serilog;
using TerminalService.SDK.Enums;
using TerminalService.SDK.Interfaces;
using TerminalService.SDK.Models.Terminals;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис для уведомлений и работы с баннером уведомлений
    /// </summary>
    public class NotificationService : INotificationService
    {
        private readonly ILogger _logger;
        private readonly SoundPlayer _player;
        /// <summary>
        /// Replaced whenever the configuration service raises a non-null Changed value, so
        /// SoundNotification always reads the latest sound setting.
        /// </summary>
        private PluginConfiguration _configuration;
        private readonly IDictionary<SoundType, string> _playSoundPaths;
        private readonly ITerminalService _terminalService;
        /// <summary>
        /// Keyed by Id, and every notification gets a fresh Guid, so AddOrUpdate here always adds a
        /// new entry rather than replacing one.
        /// </summary>
        private readonly SourceCache<NotificationDto, Guid> _notificationList = new SourceCache<NotificationDto, Guid>(q => q.Id);
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        private readonly string _exchangeName = "Notifications";
        public ISubject<NotificationDto> NotificationEvent { get; set; } = new Subject<NotificationDto>();

        public NotificationService(
            ILogger logger,
            BaseConfigurationService<PluginConfiguration> configurationService,
            ITerminalService terminalService)
        {
            _logger = logger;
            _player = new SoundPlayer();
            _terminalService = terminalService;
            _configuration = configurationService.Get();
            configurationService.Changed.WhereNotNull().Subscribe(conf => _configuration = conf);

            // Resolved next to the executing assembly; if the directory is null, Combine yields a
            // relative path that depends on the working directory.
            var soundPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty,
                "App\\Wpf\\Resources\\Sound");
            // Lifetimes per level; a level missing from this table would make the lookup in Start
            // throw and end that subscription.
            LifeCycleTime = new Dictionary<NotificationLevel, TimeSpan>
            {
                {NotificationLevel.Critical, TimeSpan.FromSeconds(60)},
                {NotificationLevel.Error, TimeSpan.FromSeconds(30)},
                {NotificationLevel.Warning, TimeSpan.FromSeconds(20)},
                {NotificationLevel.Information, TimeSpan.FromSeconds(10)},
                {NotificationLevel.Pending, TimeSpan.FromMinutes(5)}
            };
            _playSoundPaths = new Dictionary<SoundType, string>
            {
                {SoundType.New, Path.Combine(soundPath, "New.wav")},
                {SoundType.Pending, Path.Combine(soundPath, "Pending.wav")},
                {SoundType.Overdue, Path.Combine(soundPath, "Overdue.wav")}
            };

            // Terminal messages that have no level are shown as Information.
            _terminalService.Notifications
                .WhereNotNull()
                .Subscribe(TerminalMessageHandler);
        }

        private void TerminalMessageHandler(NotificationMessage message)
        {
            // A null level falls back to Information, which expires after 10 seconds.
            SendNotification(message.Title, message.Message, message.SendAt, message.Level ?? NotificationLevel.Information);
        }

        public IObservable<IChangeSet<NotificationDto, Guid>> NotificationListConnect() => _notificationList.Connect();

        /// <inheritdoc />
        public void SendNotification(string title, string message, DateTimeOffset? sendDate, NotificationLevel level = NotificationLevel.Information)
        {
            var notification = new NotificationDto
            {
                Id = Guid.NewGuid(),
                Create = sendDate.ConvertDateToString(),
                Level = level,
                Message = message,
                Title = title
            };
            _notificationList.AddOrUpdate(notification);
            _logger?.Information("Create notification {0}", notification.Id);
            // Published after the cache update, so the expiry subscriber in Start only sees items
            // that are already cached.
            NotificationEvent.OnNext(notification);
        }

        public void SoundNotification(SoundType type)
        {
            // A playback failure is logged as a warning and not rethrown, so sound problems never
            // interrupt the caller.
            if (_configuration.IsEnableSoundNotification)
                try
                {
                    _player.SoundLocation = _playSoundPaths[type];
                    _player.Play();
                }
                catch (Exception ex)
                {
                    _logger.Warning(ex, "Sound {Sound} crashed while playing {ExMessage}", _playSoundPaths[type], ex.Message);
                }
        }


        public void Start()
        {
            NotificationEvent
                .Where(q => q != null)
                .Delay(x => Observable.Timer(LifeCycleTime[x.Level]))
                .Subscribe(e =>
                {
                    // Skips items that have already left the cache, so no removal is logged for
                    // them.
                    if (_notificationList.Items.Any(q => q.Id == e.Id))
                    {
                        _notificationList.Remove(e);
                        _logger?.Information("Notification {0} life cycle is die", e.Id);
                    }
                })
                .DisposeWith(_disposable);
            _logger?.Information("Notification service is started");
        }

        public void Stop()
        {
            // Cleared, not disposed, so that Start can schedule again.
            _disposable?.Clear();
        }

        /// <summary>
        /// Filled once in the constructor and read by the delay selector in Start.
        /// </summary>
        private Dictionary<NotificationLevel, TimeSpan> LifeCycleTime { get; set; }
    }
}
