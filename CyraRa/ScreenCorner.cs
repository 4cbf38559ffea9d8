/*
 * Declares ScreenCorner, the corner of the work area where the pop-ups stand.
 */
using System.Runtime.Serialization;

namespace CyraRa
{
    public enum ScreenCorner
    {
        /// <summary>
        /// EnumMember sets the string each value is serialized as.
        /// </summary>
        [EnumMember(Value = "bottom_right")] BottomRight,
        [EnumMember(Value = "bottom_left")] BottomLeft,
        [EnumMember(Value = "top_right")] TopRight,
        [EnumMember(Value = "top_left")] TopLeft,
    }
}
