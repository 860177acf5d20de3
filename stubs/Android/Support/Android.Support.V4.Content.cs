// Stand-in for Xamarin.Android.Support.Compat / Core.Utils: Android.Support.V4.Content (ContextCompat, FileProvider, PermissionChecker) - members the app calls, plain.
using System;
using Android.Content;

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
    }

    public sealed class PermissionChecker : Java.Lang.Object
    {
        public static int CheckSelfPermission(Context context, string permission)
        {
            return (int)context.CheckSelfPermission(permission);
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // The absolute path is appended as is; the real FileProvider maps the file through its
            // configured paths.
            return Android.Net.Uri.Parse("content://" + authority + file.AbsolutePath);
        }
    }
}
