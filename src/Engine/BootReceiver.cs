/*
 * Starts MotionService after boot (including direct-boot locked boot), after an app update, on the
 * quick-boot action or on the custom "com.xamarin.MotionService" action, while on shutdown it
 * saves the loaded data and does not start the service.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace ActivityTracker.Engine
{
    [BroadcastReceiver(Enabled = true, Exported = true, DirectBootAware = true)]
    [IntentFilter(new string[] { Intent.ActionLockedBootCompleted, 
        Intent.ActionBootCompleted, 
        Intent.ActionShutdown, 
        Intent.ActionMyPackageReplaced, 
        "com.xamarin.MotionService",
        /* custom ROM: */ "android.intent.action.QUICKBOOT_POWERON"}, Priority = (int)IntentFilterPriority.HighPriority)]
    public class BootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            Toolkit.Log("BootReceiver");

            // On shutdown, the data is saved under XMLLock, once it has been loaded, and the method
            // returns, so the service is not restarted while the phone powers off.
            if (intent.Action.Equals(Intent.ActionShutdown))
            {
                DataIO dataIO = new DataIO();
                // The check stops a shutdown that happens before storage was read from writing
                // over the stored data.
                if (AppState.Get.DataFromStorageLoaded)
                    dataIO.WriteDataToFile(AppState.Get.XMLLock, false);

                return;
            }

            try
            {
                Android.Content.Intent myIntent = new Android.Content.Intent(context, typeof(MotionService));
                // The "parent" extra records this receiver as the sender of the start request.
                myIntent.PutExtra("parent", "BootReceiver");
                // From API 26 (Android O), a receiver must use StartForegroundService to start a
                // service in the background, and that service must then call StartForeground.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    context.StartForegroundService(myIntent);
                }
                else
                {
                    context.StartService(myIntent);
                }
            }
            catch (Exception e)
            {
                // A failed start is only logged, so OnReceive still returns normally.
                Toolkit.Log("! Exception: " + e.Message);
            }
        }
    }
}
