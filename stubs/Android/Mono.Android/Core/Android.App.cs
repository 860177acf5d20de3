// Stand-in for Mono.Android: Android.App (Activity, Service, IntentService, Application, Dialog, AlertDialog, PendingIntent, Notification*, AlarmManager, ActivityManager, manifest attributes) - members the app calls; activity, dialog and service lifecycles are run by Android.Host.Device.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Ok = -1,
    }

    public class Activity : ContextThemeWrapper
    {
        private Intent intent;

        public Activity() { }

        public virtual Intent Intent { get { return intent; } set { intent = value; } }
        public bool IsFinishing { get; internal set; }
        public virtual Window Window { get; internal set; }
        public virtual IWindowManager WindowManager { get { return GetSystemService(WindowService) as IWindowManager; } }
        public virtual LayoutInflater LayoutInflater { get { return GetSystemService(LayoutInflaterService) as LayoutInflater; } }

        /// <summary>
        /// An activity that never calls SetResult holds (Result)0, which has no name in this stub;
        /// Android names 0 Canceled.
        /// </summary>
        internal Result ResultCode { get; private set; }
        internal Intent ResultData { get; private set; }
        internal View ContentView { get; private set; }

        // The device's record of this activity: who started it for what, and where it is in its lifecycle.
        internal Activity Caller;
        internal int RequestCode = -1;
        internal bool Started, Resumed;
        internal readonly List<Action> PendingResults = new List<Action>();

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnBackPressed() { Finish(); }
        public virtual bool OnTouchEvent(MotionEvent e) { return false; }

        /// <summary>
        /// OnCreate always gets null here, whereas Android passes the Bundle saved by
        /// OnSaveInstanceState when it recreates an activity.
        /// </summary>
        internal void PerformCreate() { OnCreate(null); }
        internal void PerformStart(bool restart) { if (restart) OnRestart(); OnStart(); Started = true; }
        internal void PerformResume() { OnResume(); Resumed = true; OnPostResume(); }
        internal void PerformPause() { Resumed = false; OnPause(); }
        internal void PerformStop() { Started = false; OnStop(); }
        internal void PerformDestroy() { OnDestroy(); }
        internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

        public virtual void SetContentView(int layoutResID) { SetContentView(Android.Host.Device.Current.Inflate(this, layoutResID, null, false)); }
        public virtual void SetContentView(View view) { ContentView = view; Android.Host.Device.PutInDecor(Window, view); }
        /// <summary>
        /// Searches only the content view, whereas Android searches the whole window, decor
        /// included.
        /// </summary>
        public virtual View FindViewById(int id) { return ContentView?.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }

        public override void StartActivity(Intent intent) { Android.Host.Device.Current.StartActivity(this, intent, -1); }
        public virtual void StartActivityForResult(Intent intent, int requestCode) { Android.Host.Device.Current.StartActivity(this, intent, requestCode); }
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        public virtual void Finish() { if (IsFinishing) return; IsFinishing = true; Android.Host.Device.Current.FinishActivity(this); }
        public virtual void RunOnUiThread(Action action) { Android.Host.Device.Current.RunOnUiThread(action); }
        public void RequestPermissions(string[] permissions, int requestCode) { Android.Host.Device.Current.RequestPermissions(this, permissions, requestCode); }
    }

    public class Application : ContextWrapper
    {
        public Application() : base(null) { }
        public static Context Context { get; internal set; }
        public virtual void OnCreate() { }
    }

    public abstract class Service : ContextWrapper
    {
        public Service() : base(null) { }
        public Application Application { get; internal set; }
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId) { return StartCommandResult.Sticky; }
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnDestroy() { }
        /// <summary>
        /// Only posts the notification under id, whereas Android also moves the service into the
        /// foreground state.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            (GetSystemService(NotificationService) as NotificationManager)?.Notify(id, notification);
        }
        public void StopSelf() { Android.Host.Device.Current.StopService(this); }
    }

    public abstract class IntentService : Service
    {
        protected IntentService() { }
        public override IBinder OnBind(Intent intent) { return null; }
        protected abstract void OnHandleIntent(Intent intent);
        /// <summary>
        /// Runs OnHandleIntent at once on the calling thread and then stops the service; Android
        /// queues intents to one worker thread and stops the service only once the queue is empty.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            OnHandleIntent(intent);
            StopSelf();
            return StartCommandResult.NotSticky;
        }
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2,
    }

    [Flags]
    public enum StartCommandFlags
    {
    }

    public abstract class ActionBar : Java.Lang.Object
    {
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private View contentView;

        private bool created;

        public Dialog(Context context) { Context = context; Window = new Window(context); }
        public Context Context { get; }
        public virtual Window Window { get; internal set; }
        public bool IsShowing { get; private set; }
        internal bool Cancelable { get; private set; } = true;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }

        /// <summary>
        /// Always true here and has no effect, whereas Android turns the feature on and throws once
        /// content has been set.
        /// </summary>
        public bool RequestWindowFeature(int featureId) { return true; }
        public virtual void SetContentView(int layoutResID) { SetContentView(Android.Host.Device.Current.Inflate(Context, layoutResID, null, false)); }
        public virtual void SetContentView(View view) { contentView = view; Android.Host.Device.PutInDecor(Window, view); }
        internal View ContentView { get { return contentView; } }
        public virtual View FindViewById(int id) { return contentView?.FindViewById(id); }
        public T FindViewById<T>(int id) where T : View { return FindViewById(id) as T; }
        public void SetCancelable(bool flag) { Cancelable = flag; }
        /// <summary>
        /// Ignored here, whereas on Android a touch outside the dialog then cancels it.
        /// </summary>
        public virtual void SetCanceledOnTouchOutside(bool cancel) { }
        public virtual void Show()
        {
            if (IsShowing) return;
            if (!created) { created = true; OnCreate(null); }
            OnStart();
            IsShowing = true;
            Android.Host.Device.Current.ShowDialog(this);
        }

        public virtual void Dismiss()
        {
            // From another thread Android posts the dismiss to the dialog's thread.
            if (!Android.Host.Device.Current.IsUiThread) { Android.Host.Device.Current.Post(Dismiss); return; }
            if (!IsShowing) return;
            IsShowing = false;
            Android.Host.Device.Current.DismissDialog(this);
            OnStop();
        }
        /// <summary>
        /// Android also notifies a cancel listener before dismissing; this stub has none to call.
        /// </summary>
        public virtual void Cancel() { Dismiss(); }
    }

    public class AlertDialog : Dialog
    {
        protected AlertDialog(Context context) : base(context) { }
        internal string Title { get; private set; }
        internal string Message { get; private set; }
        public void SetTitle(string title) { Title = title; }
        public void SetMessage(string message) { Message = message; }
        /// <summary>
        /// Drops the view, whereas Android shows it as the dialog's custom content.
        /// </summary>
        public void SetView(View view) { }

        public class Builder : Java.Lang.Object
        {
            private readonly Context context;
            private string title;
            private string message;
            private View view;

            public Builder(Context context) { this.context = context; }
            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetView(View view) { this.view = view; return this; }
            public AlertDialog Create()
            {
                AlertDialog dialog = new AlertDialog(context);
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                dialog.SetView(view);
                return dialog;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 134217728,
    }

    public sealed class PendingIntent : Java.Lang.Object, IParcelable
    {
        internal enum Kind { Activity, Service, Broadcast }

        private PendingIntent(Kind kind, int requestCode, Intent intent)
        {
            TargetKind = kind;
            RequestCode = requestCode;
            Intent = intent == null ? null : new Intent(intent);
        }

        internal Kind TargetKind { get; }
        internal int RequestCode { get; }
        internal Intent Intent { get; }

        /// <summary>
        /// Flags are ignored here, whereas on Android UpdateCurrent makes a matching PendingIntent
        /// take the new intent's extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(Kind.Activity, requestCode, intent); }
        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(Kind.Service, requestCode, intent); }
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) { return new PendingIntent(Kind.Broadcast, requestCode, intent); }

        public override bool Equals(object obj)
        {
            if (!(obj is PendingIntent p)) return false;
            if (p.TargetKind != TargetKind || p.RequestCode != RequestCode) return false;
            if (p.Intent == null || Intent == null) return p.Intent == Intent;
            // Android's intent match also compares categories, which this stub leaves out.
            return p.Intent.Action == Intent.Action && p.Intent.Type == Intent.Type && p.Intent.Package == Intent.Package
                && Equals(p.Intent.Component, Intent.Component) && Equals(p.Intent.Data?.ToString(), Intent.Data?.ToString());
        }

        public override int GetHashCode()
        {
            return TargetKind.GetHashCode() ^ RequestCode ^ (Intent?.Action ?? "").GetHashCode() ^ (Intent?.Component?.GetHashCode() ?? 0);
        }
    }

    public class Notification : Java.Lang.Object, IParcelable
    {
        public const string CategoryService = "service";
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        public Notification() { }
        public NotificationFlags Flags { get; set; }
        public Android.Widget.RemoteViews ContentView { get; set; }
        public Bundle Extras { get; set; } = new Bundle();
    }

    [Flags]
    public enum NotificationFlags
    {
        OngoingEvent = 2,
    }

    public enum NotificationImportance
    {
        Low = 2,
        High = 4,
    }

    public enum NotificationVisibility
    {
        Public = 1,
    }

    public sealed class NotificationChannel : Java.Lang.Object, IParcelable
    {
        // The shade here lists what is posted, whatever its channel: a channel's settings are not kept.
        public NotificationChannel(string id, string name, NotificationImportance importance) { }
        public NotificationImportance Importance { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public void SetShowBadge(bool showBadge) { }
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
    }

    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<int, Notification> notifications = new Dictionary<int, Notification>();

        public NotificationManager() { }
        public void Notify(int id, Notification notification) { lock (notifications) notifications[id] = notification; }
        public void CreateNotificationChannel(NotificationChannel channel) { }
        internal IDictionary<int, Notification> Active { get { return notifications; } }
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
    }

    public class AlarmManager : Java.Lang.Object
    {
        internal sealed class Alarm
        {
            public AlarmType Type;
            public long TriggerAtMillis;
            public long IntervalMillis;
            public PendingIntent Operation;
        }

        private readonly List<Alarm> alarms = new List<Alarm>();

        public AlarmManager() { }

        private void Add(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
        {
            lock (alarms)
            {
                alarms.RemoveAll(a => a.Operation.Equals(operation));
                alarms.Add(new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, IntervalMillis = intervalMillis, Operation = operation });
            }
        }
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) { Add(type, triggerAtMillis, 0, operation); }
        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) { Add(type, triggerAtMillis, intervalMillis, operation); }
        public void Cancel(PendingIntent operation) { lock (alarms) alarms.RemoveAll(a => a.Operation.Equals(operation)); }
        internal IList<Alarm> Alarms { get { return alarms; } }
    }

    public class ActivityManager : Java.Lang.Object
    {
        private readonly List<RunningServiceInfo> running = new List<RunningServiceInfo>();

        public ActivityManager() { }
        public IList<RunningServiceInfo> GetRunningServices(int maxNum)
        {
            lock (running) return running.GetRange(0, Math.Min(maxNum, running.Count));
        }
        internal List<RunningServiceInfo> Running { get { return running; } }

        public class RunningServiceInfo : Java.Lang.Object, IParcelable
        {
            public RunningServiceInfo() { }
            public string Process { get; set; }
            public ComponentName Service { get; set; }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public int Priority { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true, Inherited = false)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Resource { get; set; }
    }
}
