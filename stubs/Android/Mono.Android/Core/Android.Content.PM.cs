// Stand-in for Mono.Android: Android.Content.PM (PackageManager, PackageInfo, Permission, ScreenOrientation, LaunchMode) - members the app calls, plain.
using System;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum LaunchMode
    {
        SingleTop = 1,
    }

    /// <summary>
    /// No flags are declared here, unlike Mono.Android.
    /// </summary>
    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public abstract class PackageManager : Java.Lang.Object
    {
        public abstract PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags);

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string message) : base(message) { }
        }
    }
}
