/*
 * Declares DisplayChoice and the INotifier contract: show a notification from JSON, clear
 * notifications by team or by channel, and dispose.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
// ReSharper disable InconsistentNaming

namespace CyraRa
{
    public enum DisplayChoice
    {
        /// <summary>
        /// EnumMember sets the string each value is serialized as.
        /// </summary>
        [EnumMember(Value = "same_as_app")] SameAsApp,
        [EnumMember(Value = "primary")] Primary,
    }

    public interface INotifier : IDisposable
    {
        Task<bool> ShowNotification(string json);
        Task ClearNotificationsForTeam(string team);
        Task ClearNotificationsForChannel(string channel);
    }
}
