// Stand-in for Mono.Android: Android.Media (RingtoneManager, RingtoneType, AudioAttributes) - members the app calls, plain.
using System;
using Android.OS;

namespace Android.Media
{
    [Flags]
    public enum RingtoneType
    {
        Notification = 2,
    }

    public class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
        {
            return type == RingtoneType.Notification ? Android.Net.Uri.Parse("content://settings/system/notification_sound") : null;
        }
    }

    public enum AudioUsageKind
    {
        NotificationRingtone = 6,
    }

    public enum AudioContentType
    {
        Sonification = 4,
    }

    public sealed class AudioAttributes : Java.Lang.Object, IParcelable
    {
        private AudioAttributes() { }

        public class Builder : Java.Lang.Object
        {
            public Builder() { }
            /// <summary>
            /// The builder ignores the usage and content type, and Build returns attributes that
            /// hold neither of them.
            /// </summary>
            public Builder SetUsage(AudioUsageKind usage) { return this; }
            public Builder SetContentType(AudioContentType contentType) { return this; }
            public AudioAttributes Build() { return new AudioAttributes(); }
        }
    }
}
