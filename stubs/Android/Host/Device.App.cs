// Stand-in for the phone: activities, dialogs, intents, permissions, services, broadcasts and system services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.OS;
using Android.Views;

namespace Android.Host
{
    public partial class Device
    {
        private readonly List<Activity> activities = new List<Activity>();
        private readonly List<Dialog> dialogs = new List<Dialog>();
        private readonly Dictionary<string, Type> components = new Dictionary<string, Type>();

        /// <summary>The activity stack, bottom first.</summary>
        public IList<Activity> Activities { get { return activities; } }
        public Activity TopActivity { get { return activities.Count == 0 ? null : activities[activities.Count - 1]; } }
        /// <summary>The last dialog showing over the top activity, or null.</summary>
        public Dialog TopDialog { get { return dialogs.LastOrDefault(d => OwnerOf(d.Context) == null || OwnerOf(d.Context) == TopActivity); } }
        /// <summary>Intents for other apps (no other app is installed): kept here in order.</summary>
        public List<Intent> ImplicitIntents { get; } = new List<Intent>();

        private static Activity OwnerOf(Context context)
        {
            while (context != null && !(context is Activity)) context = (context as ContextWrapper)?.BaseContext;
            return context as Activity;
        }

        /// <summary>The app's class for a component name (its Java name), or null.</summary>
        private Type ComponentType(ComponentName component)
        {
            if (component == null || component.PackageName != PackageName) return null;
            lock (components)
            {
                if (components.Count == 0)
                {
                    foreach (Type t in App.GetTypes().Where(t => !t.IsAbstract))
                        components[Java.Lang.Class.FromType(t).Name] = t;
                }
                return components.TryGetValue(component.ClassName, out Type type) ? type : null;
            }
        }

        private IEnumerable<Type> TypesWith<T>() where T : Attribute
        {
            return App.GetTypes().Where(t => !t.IsAbstract && t.GetCustomAttribute<T>() != null);
        }

        private ComponentName NameOf(Type type) { return new ComponentName(PackageName, Java.Lang.Class.FromType(type).Name); }

        private void Attach(ContextWrapper component) { component.Attach(new HostContext(this, component)); }

        /// <summary>Starts the activity marked [Activity(MainLauncher = true)].</summary>
        public void Launch()
        {
            Type main = TypesWith<ActivityAttribute>().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
            if (main == null) throw new ActivityNotFoundException("No MainLauncher activity in " + App.GetName().Name);
            Intent intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.Component = NameOf(main);
            intent.Flags = ActivityFlags.NewTask;
            StartActivity(null, intent, -1);
        }

        // Activities

        /// <summary>
        /// Starts an activity as Android does: an explicit intent is checked now and launched from the UI
        /// queue; an intent for another app is kept in ImplicitIntents, or throws when it names a package
        /// that is not installed.
        /// </summary>
        public void StartActivity(Activity caller, Intent intent, int requestCode)
        {
            if (intent.Component == null)
            {
                if (intent.Package != null && intent.Package != PackageName)
                    throw new ActivityNotFoundException("No app takes " + intent);
                // An intent with no component is only recorded here: it is never matched against
                // this app's own activity filters and never fails for lack of a match. Android
                // instead resolves it to a matching activity or throws ActivityNotFoundException.
                lock (ImplicitIntents) ImplicitIntents.Add(new Intent(intent));
                return;
            }
            Type type = ComponentType(intent.Component);
            if (type == null || !typeof(Activity).IsAssignableFrom(type) || type.GetCustomAttribute<ActivityAttribute>() == null)
                throw new ActivityNotFoundException("No such activity: " + intent.Component);
            Intent copy = new Intent(intent);
            Post(() => LaunchActivity(caller, type, copy, requestCode));
        }

        private static bool NoHistory(Activity a)
        {
            return a.GetType().GetCustomAttribute<ActivityAttribute>().NoHistory || (a.Intent != null && (a.Intent.Flags & ActivityFlags.NoHistory) != 0);
        }

        private void LaunchActivity(Activity caller, Type type, Intent intent, int requestCode)
        {
            Activity top = TopActivity;
            // Only SingleTop is honoured here. A SingleTask or SingleInstance activity is stacked
            // like a standard one, unlike Android, which reuses the existing instance and clears
            // the activities above it.
            bool singleTop = type.GetCustomAttribute<ActivityAttribute>().LaunchMode == LaunchMode.SingleTop || (intent.Flags & ActivityFlags.SingleTop) != 0;
            if (singleTop && top != null && top.GetType() == type && !top.IsFinishing)
            {
                bool resumed = top.Resumed;
                if (resumed) top.PerformPause();
                top.PerformNewIntent(intent);
                if (resumed) top.PerformResume();
                return;
            }
            if (top != null && top.Resumed) top.PerformPause();
            Activity a = (Activity)Activator.CreateInstance(type);
            Attach(a);
            a.Intent = intent;
            a.Window = new Window(a);
            a.Caller = caller;
            a.RequestCode = requestCode;
            activities.Add(a);
            a.PerformCreate();
            if (a.IsFinishing) return;
            a.PerformStart(false);
            a.PerformResume();
            // The one below is covered now: it stops, and goes when it keeps no history.
            if (top != null && top.Started)
            {
                top.PerformStop();
                if (NoHistory(top)) { top.IsFinishing = true; Destroy(top); }
            }
        }

        /// <summary>Finishes an activity from the UI queue (as Android does after the caller returns).</summary>
        public void FinishActivity(Activity a) { Post(() => Destroy(a)); }

        private void Destroy(Activity a)
        {
            if (!activities.Contains(a)) return;
            bool wasTop = a == TopActivity;
            if (a.Resumed) a.PerformPause();
            activities.Remove(a);
            if (a.Caller != null && a.RequestCode >= 0 && activities.Contains(a.Caller))
            {
                Activity caller = a.Caller;
                int code = a.RequestCode;
                Result result = a.ResultCode;
                Intent data = a.ResultData;
                caller.PendingResults.Add(() => caller.PerformActivityResult(code, result, data));
            }
            if (wasTop && TopActivity != null) Resume(TopActivity);
            if (a.Started) a.PerformStop();
            a.PerformDestroy();
            dialogs.RemoveAll(d => OwnerOf(d.Context) == a);
        }

        /// <summary>Brings an activity back: restarted when stopped, its pending results, then resumed.</summary>
        private void Resume(Activity a)
        {
            if (a.Resumed) a.PerformPause();
            if (!a.Started) a.PerformStart(true);
            List<Action> results = a.PendingResults.ToList();
            a.PendingResults.Clear();
            foreach (Action deliver in results) deliver();
            a.PerformResume();
        }

        /// <summary>What Android does when the user leaves the app: the activities finish top-down.</summary>
        public void Shutdown()
        {
            Pump();
            while (TopActivity != null)
            {
                Activity a = TopActivity;
                a.IsFinishing = true;
                if (a.Resumed) a.PerformPause();
                if (a.Started) a.PerformStop();
                activities.Remove(a);
                a.PerformDestroy();
                dialogs.RemoveAll(d => OwnerOf(d.Context) == a);
            }
            Pump();
        }

        // Dialogs

        public void ShowDialog(Dialog dialog) { if (!dialogs.Contains(dialog)) dialogs.Add(dialog); }
        public void DismissDialog(Dialog dialog) { dialogs.Remove(dialog); }

        /// <summary>Puts a window's content view in its decor, filling it, as setContentView does.</summary>
        internal static void PutInDecor(Window window, View view)
        {
            if (window == null || !(window.DecorView is ViewGroup decor)) return;
            decor.RemoveAllViews();
            if (view == null) return;
            if (view.LayoutParameters == null) view.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            decor.AddView(view);
        }

        // Permissions: granted when the manifest declares them, answered later from the UI queue.

        public void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Results come straight from the manifest check, with no prompt, so a declared
            // permission is granted and an undeclared one is denied. Android instead asks the user
            // for dangerous permissions not yet granted.
            Permission[] results = permissions.Select(p => Context.CheckSelfPermission(p)).ToArray();
            Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }

        // Services

        private readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        private readonly HashSet<Service> startedServices = new HashSet<Service>();
        private readonly Dictionary<Service, IBinder> binders = new Dictionary<Service, IBinder>();
        private readonly List<KeyValuePair<IServiceConnection, Service>> connections = new List<KeyValuePair<IServiceConnection, Service>>();
        private int startId;

        private Type ServiceType(Intent service)
        {
            if (service.Component == null) throw new Java.Lang.IllegalArgumentException("Service intent names no component: " + service);
            Type type = ComponentType(service.Component);
            return type != null && typeof(Service).IsAssignableFrom(type) && type.GetCustomAttribute<ServiceAttribute>() != null ? type : null;
        }

        private Service CreateService(Type type)
        {
            if (services.TryGetValue(type, out Service s)) return s;
            s = (Service)Activator.CreateInstance(type);
            Attach(s);
            s.Application = Application;
            services[type] = s;
            ActivityManager manager = (ActivityManager)GetSystemService(Android.Content.Context.ActivityService);
            lock (manager.Running) manager.Running.Add(new ActivityManager.RunningServiceInfo { Process = PackageName, Service = NameOf(type) });
            s.OnCreate();
            return s;
        }

        /// <summary>StartService / StartForegroundService: created once (OnCreate), then OnStartCommand, from the UI queue.</summary>
        public ComponentName StartService(Intent service)
        {
            Type type = ServiceType(service);
            if (type == null) return null;
            Intent copy = new Intent(service);
            Post(() =>
            {
                Service s = CreateService(type);
                startedServices.Add(s);
                s.OnStartCommand(copy, 0, ++startId);
            });
            return NameOf(type);
        }

        public void StopService(Service service)
        {
            startedServices.Remove(service);
            if (!connections.Any(c => c.Value == service)) DestroyService(service);
        }

        private void DestroyService(Service s)
        {
            Type type = s.GetType();
            if (!services.ContainsKey(type) || services[type] != s) return;
            services.Remove(type);
            binders.Remove(s);
            ActivityManager manager = (ActivityManager)GetSystemService(Android.Content.Context.ActivityService);
            string name = NameOf(type).ClassName;
            lock (manager.Running) manager.Running.RemoveAll(r => r.Service.ClassName == name);
            s.OnDestroy();
        }

        /// <summary>BindService: creates the service when asked (AutoCreate), OnBind once, the same binder to every connection.</summary>
        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            Type type = ServiceType(service);
            if (type == null) return false;
            Intent copy = new Intent(service);
            Post(() =>
            {
                if (!services.TryGetValue(type, out Service s))
                {
                    // When the service is not running and AutoCreate is not set, the connection is
                    // dropped even though true was returned. Android instead keeps the binding and
                    // connects it once the service is started.
                    if ((flags & Bind.AutoCreate) == 0) return;
                    s = CreateService(type);
                }
                if (!binders.TryGetValue(s, out IBinder binder)) binders[s] = binder = s.OnBind(copy);
                connections.Add(new KeyValuePair<IServiceConnection, Service>(conn, s));
                if (binder != null) conn.OnServiceConnected(NameOf(type), binder);
            });
            return true;
        }

        public void UnbindService(IServiceConnection conn)
        {
            List<Service> bound = connections.Where(c => c.Key == conn).Select(c => c.Value).ToList();
            if (bound.Count == 0) throw new Java.Lang.IllegalArgumentException("Connection is not bound: " + conn);
            connections.RemoveAll(c => c.Key == conn);
            foreach (Service s in bound)
                if (!startedServices.Contains(s) && !connections.Any(c => c.Value == s)) DestroyService(s);
        }

        // Broadcasts

        private readonly List<Tuple<Context, BroadcastReceiver, IntentFilter>> receivers = new List<Tuple<Context, BroadcastReceiver, IntentFilter>>();

        public Intent RegisterReceiver(Context context, BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add(Tuple.Create(context, receiver, filter));
            // This stub always returns null, unlike Android, which returns the current sticky
            // broadcast matching the filter when there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Item2 == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver was never registered: " + receiver);
            }
        }

        /// <summary>
        /// Delivers from the UI queue to the registered receivers whose filter has the action and to the
        /// app's [BroadcastReceiver] classes whose [IntentFilter] has it; an explicit intent goes to its class only.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            Intent copy = new Intent(intent);
            Post(() => Deliver(copy));
        }

        private void Deliver(Intent intent)
        {
            if (intent.Package != null && intent.Package != PackageName) return;
            List<Type> declared;
            if (intent.Component != null)
            {
                Type type = ComponentType(intent.Component);
                declared = type != null && typeof(BroadcastReceiver).IsAssignableFrom(type) ? new List<Type> { type } : new List<Type>();
            }
            else
            {
                List<Tuple<Context, BroadcastReceiver, IntentFilter>> matching;
                lock (receivers) matching = receivers.Where(r => intent.Action != null && r.Item3.HasAction(intent.Action)).ToList();
                foreach (var r in matching)
                {
                    bool registered;
                    lock (receivers) registered = receivers.Contains(r);
                    if (registered) r.Item2.OnReceive(r.Item1, intent);
                }
                declared = TypesWith<BroadcastReceiverAttribute>()
                    .Where(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))).ToList();
            }
            foreach (Type t in declared)
                ((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(Application, intent);
        }

        // System services, one of each per device.

        private readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>();

        private class WindowManager : Java.Lang.Object, IWindowManager
        {
            public WindowManager(Display display) { DefaultDisplay = display; }
            public Display DefaultDisplay { get; }
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            lock (systemServices)
            {
                if (systemServices.TryGetValue(name, out Java.Lang.Object service)) return service;
                switch (name)
                {
                    case Android.Content.Context.WindowService: service = new WindowManager(new Display(Metrics.WidthPixels, Metrics.HeightPixels)); break;
                    case Android.Content.Context.LayoutInflaterService: service = LayoutInflater.From(Context); break;
                    case Android.Content.Context.NotificationService: service = new NotificationManager(); break;
                    case Android.Content.Context.AlarmService: service = new AlarmManager(); break;
                    case Android.Content.Context.SensorService: service = NewSensorManager(); break;
                    case Android.Content.Context.ActivityService: service = new ActivityManager(); break;
                    case Android.Content.Context.AppwidgetService: service = new AppWidgetManager(); break;
                    default: return null;
                }
                systemServices[name] = service;
                return service;
            }
        }

        // Commands

        /// <summary>The commands of the app side (back, broadcast, intents); null when not one.</summary>
        private string CommandApp(string[] a)
        {
            switch (a[0])
            {
                case "back":
                    Dialog dialog = TopDialog;
                    if (dialog != null) dialog.OnBackPressed();
                    else if (TopActivity != null) TopActivity.OnBackPressed();
                    return "";
                case "broadcast":
                    if (a.Length < 2) return "usage: broadcast ACTION";
                    SendBroadcast(new Intent(a[1]));
                    return "";
                case "steps":
                case "activity":
                case "notifications":
                    return CommandSensors(a);
                case "alarms":
                case "fire":
                case "widget":
                case "widgets":
                    return CommandAlarms(a);
                case "intents":
                    lock (ImplicitIntents) return ImplicitIntents.Count == 0 ? "no intents" : string.Join("\n", ImplicitIntents.Select(Describe));
                default:
                    return null;
            }
        }

        /// <summary>An intent as the device prints it: action, data, type, package and extras.</summary>
        public static string Describe(Intent intent)
        {
            StringBuilder s = new StringBuilder(intent.Action ?? "(no action)");
            if (intent.Data != null) s.Append(' ').Append(intent.Data);
            if (intent.Type != null) s.Append(" type=").Append(intent.Type);
            if (intent.Package != null) s.Append(" package=").Append(intent.Package);
            Bundle extras = intent.Extras;
            if (extras != null)
            {
                foreach (string key in extras.KeySet())
                {
                    object v = extras.Raw(key);
                    s.Append(' ').Append(key).Append('=').Append(v is Intent inner ? "[" + Describe(inner) + "]" : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            return s.ToString();
        }
    }
}
