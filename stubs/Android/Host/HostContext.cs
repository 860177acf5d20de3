// Stand-in for the phone: the app's base context (ContextImpl on Android). Every activity, service
// and the Application wrap it; what it does is the device's.
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;

namespace Android.Host
{
    public class HostContext : Context
    {
        private readonly Device device;
        private readonly Context outer;
        private readonly HostResources resources;
        private readonly HostPackageManager packageManager;

        /// <summary>A base context; outer is the activity or service it is attached to (null for the Application's).</summary>
        public HostContext(Device device, Context outer = null)
        {
            this.device = device;
            this.outer = outer;
            resources = new HostResources(device);
            packageManager = new HostPackageManager(device);
        }

        public override Context ApplicationContext { get { return device.Application; } }
        public override AssetManager Assets { get; } = new AssetManager();
        /// <summary>
        /// Android gives every app context a ContentResolver, but this stub always gives null.
        /// </summary>
        public override ContentResolver ContentResolver { get { return null; } }
        public override PackageManager PackageManager { get { return packageManager; } }
        public override string PackageName { get { return device.PackageName; } }
        public override Resources Resources { get { return resources; } }
        public override Resources.Theme Theme { get; } = new Resources.Theme();
        public override Java.Lang.Object GetSystemService(string name) { return device.GetSystemService(name); }
        public override void StartActivity(Intent intent) { device.StartActivity(outer as Android.App.Activity, intent, -1); }
        public override ComponentName StartService(Intent service) { return device.StartService(service); }
        /// <summary>
        /// Android requires a service started this way to call StartForeground soon after, and
        /// fails the app if it does not; here it is a plain StartService with no such check.
        /// </summary>
        public override ComponentName StartForegroundService(Intent service) { return device.StartService(service); }
        public override bool BindService(Intent service, IServiceConnection conn, Bind flags) { return device.BindService(service, conn, flags); }
        public override void UnbindService(IServiceConnection conn) { device.UnbindService(conn); }
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { return device.RegisterReceiver(outer ?? device.Application, receiver, filter); }
        public override void UnregisterReceiver(BroadcastReceiver receiver) { device.UnregisterReceiver(receiver); }
        public override void SendBroadcast(Intent intent) { device.SendBroadcast(intent); }
        public override Permission CheckSelfPermission(string permission) { return device.Permissions.Contains(permission) ? Permission.Granted : Permission.Denied; }
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return device.GetSharedPreferences(name); }
    }

    public class HostResources : Resources
    {
        private readonly Device device;
        public HostResources(Device device) { this.device = device; }
        public override DisplayMetrics DisplayMetrics { get { return device.Metrics; } }
        public override string GetString(int id) { return device.GetString(id); }
    }

    public class HostPackageManager : PackageManager
    {
        private readonly Device device;
        public HostPackageManager(Device device) { this.device = device; }

        public override PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != device.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { VersionName = device.VersionName, VersionCode = device.VersionCode };
        }
    }
}
