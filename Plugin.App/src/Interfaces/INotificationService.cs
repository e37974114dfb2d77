using System;
using System.Reactive.Subjects;
using DynamicData;
using Plugin.App.Enums;
using Plugin.App.Models.Notification;
using TerminalService.SDK.Enums;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Notifications shown on the terminal, each for the lifetime of its level, and their sounds.
    /// </summary>
    public interface INotificationService
    {
        ISubject<NotificationDto> NotificationEvent { get; set; }
        IObservable<IChangeSet<NotificationDto, Guid>> NotificationListConnect();

        /// <summary>
        /// Adds a notification to the list.
        /// </summary>
        void SendNotification(string title, string message, DateTimeOffset? sendDate,
            NotificationLevel level = NotificationLevel.Information);

        void SoundNotification(SoundType type);
        void Start();
        void Stop();
    }
}
