/*
 * Carries a notification's id, title, message and level; Create keeps its creation value as plain
 * text.
 */
using System;
using TerminalService.SDK.Enums;

namespace Plugin.App.Models.Notification
{
    public class NotificationDto
    {
        public Guid Id { get; set; }
        public string Create { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationLevel Level { get; set; }
    }
}
