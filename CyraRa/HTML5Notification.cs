/*
 * Declares HTML5Notification, the notification as the calling app sends it in JSON. Json.NET
 * writes and reads only the DataMember fields of a DataContract, under the names given, and both
 * enums by their EnumMember strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyraRa
{
    [DataContract]
    public class HTML5Notification
    {
        [DataMember(Name = "title")] public string Title;
        [DataMember(Name = "body")] public string Body;
        /// <summary>
        /// An image URI; optional.
        /// </summary>
        [DataMember(Name = "icon")] public string Icon;
        [DataMember(Name = "initials")] public string Initials;
        /// <summary>
        /// Colours as strings that BrushConverter reads, such as "#4D394B".
        /// </summary>
        [DataMember(Name = "column_background")] public string ColumnBackground;
        [DataMember(Name = "menu_background")] public string MenuBackground;
        [DataMember(Name = "text_color")] public string TextColor;
        [DataMember(Name = "screen_corner"), JsonConverter(typeof(StringEnumConverter))]
        public ScreenCorner ScreenCorner;
        [DataMember(Name = "display_choice"), JsonConverter(typeof(StringEnumConverter))]
        public DisplayChoice DisplayChoice;
    }
}
