// Stand-in for the phone: activities, services, broadcasts and system services (HOST.md 2-6, 11).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Android.Host
{
    public partial class Device
    {
        public Java.Lang.Object GetSystemService(string name) { return null; }
        public void StartActivity(Activity caller, Intent intent, int requestCode) { }
        public ComponentName StartService(Intent service) { return service.Component; }
        public bool BindService(Intent service, IServiceConnection conn, Bind flags) { return false; }
        public void UnbindService(IServiceConnection conn) { }
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { return null; }
        public void UnregisterReceiver(BroadcastReceiver receiver) { }
        public void SendBroadcast(Intent intent) { }
    }
}
