// Stands in for Unity's Android local notifications (Unity.Notifications.Android): nothing is shown;
// each channel and scheduled notification is recorded in a public list and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        None,
        Low,
        Default,
        High
    }

    /// <summary>
    /// Only title, text and fire time here; the package's AndroidNotification also has fields such
    /// as SmallIcon, LargeIcon and RepeatInterval.
    /// </summary>
    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }
    }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Importance Importance { get; set; }
    }

    public class AndroidNotificationCenter
    {
        public static readonly List<AndroidNotificationChannel> Channels = new List<AndroidNotificationChannel>();
        // Scheduled and not cancelled: (id, channel id, notification).
        public static readonly List<(int Id, string ChannelId, AndroidNotification Notification)> Scheduled = new List<(int, string, AndroidNotification)>();
        private static int _nextId;

        public static bool Initialize()
        {
            return true;
        }

        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            Channels.RemoveAll(c => c.Id == channel.Id);
            Channels.Add(channel);
            EngineHost.WriteLog($"notification channel: {channel.Id} ({channel.Name}, {channel.Importance})");
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            int id = ++_nextId;
            Scheduled.Add((id, channelId, notification));
            EngineHost.WriteLog($"notification {id} on {channelId} at {notification.FireTime:yyyy-MM-dd HH:mm}: {notification.Title} - {notification.Text}");
            return id;
        }

        public static void CancelAllNotifications()
        {
            Scheduled.Clear();
            EngineHost.WriteLog("notifications: all cancelled");
        }
    }
}
