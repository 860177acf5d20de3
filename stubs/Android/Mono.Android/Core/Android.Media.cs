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
        private AudioAttributes(AudioUsageKind usage, AudioContentType contentType) { Usage = usage; ContentType = contentType; }
        internal AudioUsageKind Usage { get; }
        internal AudioContentType ContentType { get; }

        public class Builder : Java.Lang.Object
        {
            private AudioUsageKind usage;
            private AudioContentType contentType;
            public Builder() { }
            public Builder SetUsage(AudioUsageKind usage) { this.usage = usage; return this; }
            public Builder SetContentType(AudioContentType contentType) { this.contentType = contentType; return this; }
            public AudioAttributes Build() { return new AudioAttributes(usage, contentType); }
        }
    }
}
