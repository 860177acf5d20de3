// Stand-in for the phone: the Android host that runs the app. Boot, the app's context,
// persisted preferences, resources from src/Resources, the manifest, and the main thread's queue.
// The activity, service, broadcast and view parts are in the other Device.*.cs files.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;

namespace Android.Host
{
    public partial class Device
    {
        public static Device Current { get; private set; }

        public string DataDir { get; private set; }
        public string FilesDir { get; private set; }
        public string ExternalDir { get; private set; }
        public string ResourcesDir { get; private set; }
        public Assembly App { get; private set; }
        public Application Application { get; private set; }
        public HostContext Context { get; private set; }
        public string PackageName { get; private set; }
        public string VersionName { get; private set; }
        public int VersionCode { get; private set; }
        public List<string> Permissions { get; } = new List<string>();
        /// <summary>
        /// The screen here is fixed at 1080 by 1920 px with density and scaled density 3, so 1dp
        /// and 1sp are 3px. A phone reports its own size and font scale.
        /// </summary>
        public DisplayMetrics Metrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3, ScaledDensity = 3 };

        private readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        private readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        private int uiThreadId;

        /// <summary>
        /// Boots a device on a data folder (DEVICE_DATA, default ./device-data) for the app assembly.
        /// </summary>
        public static Device Boot(string dataDir, Assembly app)
        {
            var device = new Device();
            Current = device;
            device.DataDir = Path.GetFullPath(dataDir ?? System.Environment.GetEnvironmentVariable("DEVICE_DATA") ?? "device-data");
            string home = Path.Combine(device.DataDir, "home");
            device.FilesDir = Path.Combine(home, "Documents");
            device.ExternalDir = Path.Combine(device.DataDir, "external");
            Directory.CreateDirectory(device.FilesDir);
            Directory.CreateDirectory(device.ExternalDir);
            Directory.CreateDirectory(Path.Combine(device.DataDir, "shared_prefs"));
            // SpecialFolder.Personal is $HOME/Documents on Linux, so the app's private files land here.
            System.Environment.SetEnvironmentVariable("HOME", home);
            device.App = app;
            device.uiThreadId = Environment.CurrentManagedThreadId;
            device.ResourcesDir = Path.Combine(Path.GetDirectoryName(app.Location), "Resources");
            device.ReadManifest(Path.Combine(Path.GetDirectoryName(app.Location), "Properties", "AndroidManifest.xml"));
            device.ReadStrings();
            device.Context = new HostContext(device);
            device.Application = new Application();
            device.Application.Attach(device.Context);
            Application.Context = device.Application;
            device.Application.OnCreate();
            return device;
        }

        private void ReadManifest(string path)
        {
            XNamespace android = "http://schemas.android.com/apk/res/android";
            XElement manifest = XDocument.Load(path).Root;
            PackageName = (string)manifest.Attribute("package");
            VersionName = (string)manifest.Attribute(android + "versionName");
            VersionCode = (int)manifest.Attribute(android + "versionCode");
            Permissions.AddRange(manifest.Elements("uses-permission").Select(e => (string)e.Attribute(android + "name")));
        }

        private void ReadStrings()
        {
            string path = Path.Combine(ResourcesDir, "values", "strings.xml");
            foreach (XElement e in XDocument.Load(path).Root.Elements("string"))
                strings[(string)e.Attribute("name")] = e.Value.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
        }

        private readonly Dictionary<string, Dictionary<string, int>> resourceIds = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>The constants of one class of the app's R class (Resource.Id, .Layout, ...), by name; read once.</summary>
        private Dictionary<string, int> ResourceIds(string kind)
        {
            lock (resourceIds)
            {
                if (!resourceIds.TryGetValue(kind, out Dictionary<string, int> ids))
                {
                    Type type = App.GetTypes().FirstOrDefault(t => t.Name == kind && t.DeclaringType != null && t.DeclaringType.Name == "Resource");
                    resourceIds[kind] = ids = type == null ? new Dictionary<string, int>()
                        : type.GetFields().Where(f => f.IsLiteral).ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue());
                }
                return ids;
            }
        }

        /// <summary>The name of a resource id in the app's R class (Resource.Id, .Layout, ...), or null.</summary>
        public string ResourceName(string kind, int id)
        {
            return ResourceIds(kind).FirstOrDefault(kv => kv.Value == id).Key;
        }

        /// <summary>The id of a named resource in the app's R class, or 0.</summary>
        public int ResourceId(string kind, string name)
        {
            return ResourceIds(kind).TryGetValue(name, out int id) ? id : 0;
        }

        public string GetString(int id)
        {
            string name = ResourceName("String", id);
            if (name == null || !strings.TryGetValue(name, out string text))
                throw new Resources.NotFoundException("No string resource 0x" + id.ToString("x"));
            return text;
        }

        // Main thread

        public bool IsUiThread { get { return Environment.CurrentManagedThreadId == uiThreadId; } }

        /// <summary>Runs the action now on the UI thread, else queues it for the next Pump.</summary>
        public void RunOnUiThread(Action action)
        {
            if (IsUiThread) action();
            else queue.Enqueue(action);
        }

        public void Post(Action action) { queue.Enqueue(action); }

        /// <summary>Runs what other threads queued, then a layout pass.</summary>
        public void Pump()
        {
            while (queue.TryDequeue(out Action action))
                action();
            AfterPump();
        }

        partial void AfterPump();

        /// <summary>Lets the main thread run while the time passes, as a phone's looper does.</summary>
        private void Wait(int ms)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < ms)
            {
                Pump();
                System.Threading.Thread.Sleep((int)Math.Clamp(ms - watch.ElapsedMilliseconds, 0, 10));
            }
        }

        /// <summary>
        /// Runs one device command (README.md describes them): screen, tap, longpress, swipe, item, set, back, steps,
        /// activity, broadcast, alarms, fire, notifications, widget, widgets, intents, wait.
        /// Returns what the device prints.
        /// </summary>
        public string Command(string line)
        {
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string result;
            switch (a[0])
            {
                case "screen": result = ""; break;
                case "wait": Wait(int.Parse(a[1])); result = ""; break;
                default: result = CommandApp(a) ?? CommandViews(a) ?? "unknown command: " + a[0]; break;
            }
            Pump();
            return result.Length == 0 ? Screen() : result + "\n" + Screen();
        }

        // Preferences, persisted as one file per name: a line per key, "type<TAB>key<TAB>value".

        private readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();

        public ISharedPreferences GetSharedPreferences(string name)
        {
            if (!preferences.TryGetValue(name, out SharedPreferences prefs))
                preferences[name] = prefs = new SharedPreferences(Path.Combine(DataDir, "shared_prefs", name + ".txt"));
            return prefs;
        }

        public class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
        {
            private readonly string path;
            private readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public SharedPreferences(string path)
            {
                this.path = path;
                if (!File.Exists(path)) return;
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] p = line.Split('\t', 3);
                    if (p.Length < 3) continue;
                    string v = p[2].Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");
                    values[p[1]] = p[0] switch
                    {
                        "bool" => bool.Parse(v),
                        "int" => int.Parse(v),
                        "long" => long.Parse(v),
                        "float" => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture),
                        _ => v,
                    };
                }
            }

            /// <summary>
            /// Edit returns the same object here, so each Put or Remove is seen by Get at once and
            /// stays in memory even without Commit. Android's editor holds changes until commit or
            /// apply.
            /// </summary>
            public ISharedPreferencesEditor Edit() { return this; }
            public bool GetBoolean(string key, bool defValue) { lock (values) return values.TryGetValue(key, out object v) ? (bool)v : defValue; }
            public float GetFloat(string key, float defValue) { lock (values) return values.TryGetValue(key, out object v) ? (float)v : defValue; }
            public int GetInt(string key, int defValue) { lock (values) return values.TryGetValue(key, out object v) ? (int)v : defValue; }
            public string GetString(string key, string defValue) { lock (values) return values.TryGetValue(key, out object v) ? (string)v : defValue; }

            private ISharedPreferencesEditor Put(string key, object value) { lock (values) values[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
            public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
            public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
            public ISharedPreferencesEditor PutString(string key, string value) { return value == null ? Remove(key) : Put(key, value); }
            public ISharedPreferencesEditor Remove(string key) { lock (values) values.Remove(key); return this; }

            public bool Commit()
            {
                // Commit here rewrites the whole file every time and returns true, letting a
                // failed write throw. Android's commit returns false when the write fails.
                lock (values)
                {
                    var lines = values.Select(kv => (kv.Value switch { bool _ => "bool", int _ => "int", long _ => "long", float _ => "float", _ => "string" })
                        + "\t" + kv.Key + "\t" + Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t"));
                    File.WriteAllLines(path, lines);
                }
                return true;
            }
        }
    }
}
