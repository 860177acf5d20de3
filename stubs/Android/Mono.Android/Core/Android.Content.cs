// Stand-in for Mono.Android: Android.Content (Context, ContextWrapper, Intent, IntentFilter, BroadcastReceiver, ISharedPreferences...) - members the app calls, plain.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string AppwidgetService = "appwidget";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string SensorService = "sensor";
        public const string WindowService = "window";

        public abstract Context ApplicationContext { get; }
        public abstract AssetManager Assets { get; }
        public abstract ContentResolver ContentResolver { get; }
        public abstract PackageManager PackageManager { get; }
        public abstract string PackageName { get; }
        public abstract Resources Resources { get; }
        public abstract Resources.Theme Theme { get; }
        public abstract Java.Lang.Object GetSystemService(string name);
        public abstract void StartActivity(Intent intent);
        public abstract ComponentName StartService(Intent service);
        public abstract ComponentName StartForegroundService(Intent service);
        public abstract bool BindService(Intent service, IServiceConnection conn, Bind flags);
        public abstract void UnbindService(IServiceConnection conn);
        public abstract Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter);
        public abstract void UnregisterReceiver(BroadcastReceiver receiver);
        public abstract void SendBroadcast(Intent intent);
        public abstract Permission CheckSelfPermission(string permission);
        public abstract ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode);
        /// <summary>
        /// Resources here has no real strings, so this returns null for an id with no string, and
        /// also when Resources is null. Android throws Resources.NotFoundException instead.
        /// </summary>
        public string GetString(int resId) { return Resources == null ? null : Resources.GetString(resId); }
        public TypedArray ObtainStyledAttributes(int resid, int[] attrs) { return Theme == null ? null : Theme.ObtainStyledAttributes(resid, attrs); }
    }

    /// <summary>
    /// Every member forwards to the base context through a null check. With no base context,
    /// getters and StartService return null, calls do nothing, BindService gives false and
    /// CheckSelfPermission gives Denied. Android's ContextWrapper throws NullPointerException in
    /// that case.
    /// </summary>
    public class ContextWrapper : Context
    {
        private Context baseContext;
        public ContextWrapper(Context @base) { baseContext = @base; }
        public Context BaseContext { get { return baseContext; } }
        protected virtual void AttachBaseContext(Context @base) { baseContext = @base; }
        internal void Attach(Context @base) { AttachBaseContext(@base); }
        public override Context ApplicationContext { get { return baseContext?.ApplicationContext; } }
        public override AssetManager Assets { get { return baseContext?.Assets; } }
        public override ContentResolver ContentResolver { get { return baseContext?.ContentResolver; } }
        public override PackageManager PackageManager { get { return baseContext?.PackageManager; } }
        public override string PackageName { get { return baseContext?.PackageName; } }
        public override Resources Resources { get { return baseContext?.Resources; } }
        public override Resources.Theme Theme { get { return baseContext?.Theme; } }
        public override Java.Lang.Object GetSystemService(string name) { return baseContext?.GetSystemService(name); }
        public override void StartActivity(Intent intent) { baseContext?.StartActivity(intent); }
        public override ComponentName StartService(Intent service) { return baseContext?.StartService(service); }
        public override ComponentName StartForegroundService(Intent service) { return baseContext?.StartForegroundService(service); }
        public override bool BindService(Intent service, IServiceConnection conn, Bind flags) { return baseContext != null && baseContext.BindService(service, conn, flags); }
        public override void UnbindService(IServiceConnection conn) { baseContext?.UnbindService(conn); }
        public override Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { return baseContext?.RegisterReceiver(receiver, filter); }
        public override void UnregisterReceiver(BroadcastReceiver receiver) { baseContext?.UnregisterReceiver(receiver); }
        public override void SendBroadcast(Intent intent) { baseContext?.SendBroadcast(intent); }
        public override Permission CheckSelfPermission(string permission) { return baseContext == null ? Permission.Denied : baseContext.CheckSelfPermission(permission); }
        public override ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return baseContext?.GetSharedPreferences(name, mode); }
    }

    [Flags]
    public enum Bind
    {
        AutoCreate = 1,
    }

    [Flags]
    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 1073741824,
        SingleTop = 536870912,
        NewTask = 268435456,
    }

    public enum IntentFilterPriority
    {
        HighPriority = 1000,
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionLockedBootCompleted = "android.intent.action.LOCKED_BOOT_COMPLETED";
        public const string ActionShutdown = "android.intent.action.ACTION_SHUTDOWN";
        public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private Bundle extras;
        private readonly List<string> categories = new List<string>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
        }
        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Package = o.Package;
            Component = o.Component;
            Flags = o.Flags;
            categories.AddRange(o.categories);
            if (o.extras != null) extras = new Bundle(o.extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get { return extras == null ? null : new Bundle(extras); } }
        public bool HasExtra(string name) { return extras != null && extras.ContainsKey(name); }

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddCategory(string category) { if (!categories.Contains(category)) categories.Add(category); return this; }

        private Intent Put(string name, object value)
        {
            if (extras == null) extras = new Bundle();
            extras.Put(name, value);
            return this;
        }
        public Intent PutExtra(string name, bool value) { return Put(name, value); }
        public Intent PutExtra(string name, int value) { return Put(name, value); }
        public Intent PutExtra(string name, string value) { return Put(name, value); }
        public Intent PutExtra(string name, int[] value) { return Put(name, value); }
        public Intent PutExtra(string name, IParcelable value) { return Put(name, value); }

        public bool GetBooleanExtra(string name, bool defaultValue) { return extras == null ? defaultValue : extras.GetBoolean(name, defaultValue); }
        public int GetIntExtra(string name, int defaultValue) { return extras == null ? defaultValue : extras.GetInt(name, defaultValue); }
        public int[] GetIntArrayExtra(string name) { return extras?.GetIntArray(name); }
        public Java.IO.ISerializable GetSerializableExtra(string name) { return extras?.GetSerializable(name); }
        public Java.Lang.Object GetParcelableExtra(string name) { return extras?.GetParcelable(name); }

        public static Intent CreateChooser(Intent target, string title)
        {
            Intent chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null) chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public override string ToString()
        {
            return "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "")
                + (Type != null ? "typ=" + Type + " " : "") + (Package != null ? "pkg=" + Package + " " : "")
                + (Component != null ? "cmp=" + Component.ClassName + " " : "") + "}";
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();
        public IntentFilter(string action) { AddAction(action); }
        public void AddAction(string action) { if (!actions.Contains(action)) actions.Add(action); }
        public bool HasAction(string action) { return actions.Contains(action); }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool DirectBootAware { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
    }

    public sealed class ComponentName : Java.Lang.Object, IParcelable
    {
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context pkg, string cls) : this(pkg?.PackageName, cls) { }
        public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg?.PackageName, cls.Name) { }
        public string PackageName { get; }
        public string ClassName { get; }
        public override bool Equals(object obj) { return obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName; }
        public override int GetHashCode() { return (PackageName ?? "").GetHashCode() ^ (ClassName ?? "").GetHashCode(); }
        public override string ToString() { return "ComponentInfo{" + PackageName + "/" + ClassName + "}"; }
    }

    public interface IServiceConnection : IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);
    }

    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
    }

    public class ClipData : Java.Lang.Object
    {
    }

    public abstract class ContentResolver : Java.Lang.Object
    {
        public abstract Stream OpenInputStream(Android.Net.Uri uri);
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class IntentSender : Java.Lang.Object
    {
        public class SendIntentException : Java.Lang.Exception
        {
            public SendIntentException(string message) : base(message) { }
        }
    }

    public interface IDialogInterface : IJavaObject
    {
    }

    public class DialogClickEventArgs : EventArgs
    {
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : Android.Content.ContextWrapper
    {
        /// <summary>
        /// The base context is always null here, so any service other than the layout inflater
        /// comes back as null. The inflater is built from this wrapper on first request and then
        /// kept for later calls.
        /// </summary>
        public ContextThemeWrapper() : base(null) { }
        private LayoutInflater inflater;
        public override Java.Lang.Object GetSystemService(string name)
        {
            if (name == LayoutInflaterService) return inflater ?? (inflater = LayoutInflater.From(this));
            return base.GetSystemService(name);
        }
    }
}
