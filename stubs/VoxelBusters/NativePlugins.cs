// Stand-in for the native plugins package (VoxelBusters.NativePlugins): the phone's notification
// service is a list that keeps what is scheduled, where the host can read it. Not the package itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

    public class CrossPlatformNotification
    {
        public string AlertBody;
        public DateTime FireDate;
        public eNotificationRepeatInterval RepeatInterval;
        public IDictionary UserInfo;
        public string SoundName;
        public iOSSpecificProperties iOSProperties;
        public AndroidSpecificProperties AndroidProperties;

        public class iOSSpecificProperties
        {
            public bool HasAction;
            public string AlertAction;
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle;
            public string TickerText;
            public string LargeIcon;
        }
    }

    public class NotificationService
    {
        public readonly List<CrossPlatformNotification> Scheduled = new List<CrossPlatformNotification>();

        // Returns the notification's id.
        public string ScheduleLocalNotification(CrossPlatformNotification notification)
        {
            Scheduled.Add(notification);
            return Scheduled.Count.ToString();
        }
    }

    public static class NPBinding
    {
        public static readonly NotificationService NotificationService = new NotificationService();
    }
}
