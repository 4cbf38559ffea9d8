/*
 * Holds one notification's values, read from its JSON string or from an HTML5Notification. The
 * icon becomes a Uri, null when the notification has none; the rest is taken as given.
 */
using System;
using Newtonsoft.Json;

namespace CyraRa
{
    public class NotificationModel
    {
        public string Title { get; protected set; }
        public string Body { get; protected set; }
        public string Initials { get; protected set; }
        public Uri IconUri { get; protected set; }
        public string ColumnBackground { get; protected set; }
        public string MenuBackground { get; protected set; }
        public string TextColor { get; protected set; }
        public ScreenCorner ScreenCorner { get; protected set; }
        public DisplayChoice DisplayChoice { get; protected set; }

        public NotificationModel(string json)
            : this(JsonConvert.DeserializeObject<HTML5Notification>(json))
        {
        }

        public NotificationModel(HTML5Notification dto)
        {
            Title = dto.Title;
            Body = dto.Body;
            Initials = dto.Initials;
            IconUri = String.IsNullOrEmpty(dto.Icon) ? null : new Uri(dto.Icon);
            ColumnBackground = dto.ColumnBackground;
            MenuBackground = dto.MenuBackground;
            TextColor = dto.TextColor;
            ScreenCorner = dto.ScreenCorner;
            DisplayChoice = dto.DisplayChoice;
        }
    }
}
