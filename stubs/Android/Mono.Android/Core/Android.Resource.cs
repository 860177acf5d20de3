// Stand-in for Mono.Android: the top-level Android.Resource (android.R) and Android.Manifest classes - the ids and permission names the app uses.
using System;

namespace Android
{
    public sealed class Resource
    {
        public sealed class Attribute
        {
            public const int TextColorPrimary = 16842806;
            public const int TextColorSecondary = 16842808;
            public const int TextColorPrimaryInverse = 16842809;
            public const int TextColorSecondaryInverse = 16842810;
            public const int ProgressBarStyleHorizontal = 16842872;
            public const int StateEnabled = 16842910;
            public const int StateChecked = 16842912;
        }

        public sealed class Id
        {
            public const int Title = 16908310;
        }
    }

    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string AccessNotificationPolicy = "android.permission.ACCESS_NOTIFICATION_POLICY";
            public const string BodySensors = "android.permission.BODY_SENSORS";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}
