// Stand-in for the phone: AlarmManager's alarms going off, and the home screen's app widgets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public partial class Device
    {
        // Alarms: kept until they go off (the device's `fire`); ELAPSED_REALTIME times count from boot.

        private readonly DateTime bootTime = DateTime.Now;

        private AlarmManager AlarmService { get { return (AlarmManager)GetSystemService(Android.Content.Context.AlarmService); } }

        /// <summary>The alarms set, soonest first: type, local time, repeat interval (zero: once), kind and intent of their PendingIntent.</summary>
        public List<(AlarmType type, DateTime time, TimeSpan interval, string kind, Intent intent)> Alarms
        {
            get
            {
                AlarmManager manager = AlarmService;
                lock (manager.Alarms)
                    return manager.Alarms.OrderBy(a => a.TriggerAtMillis).Select(a => (a.Type,
                        a.Type == AlarmType.Rtc || a.Type == AlarmType.RtcWakeup ? DateTimeOffset.FromUnixTimeMilliseconds(a.TriggerAtMillis).LocalDateTime : bootTime.AddMilliseconds(a.TriggerAtMillis),
                        TimeSpan.FromMilliseconds(a.IntervalMillis), a.Operation.TargetKind.ToString().ToLowerInvariant(), new Intent(a.Operation.Intent))).ToList();
            }
        }

        /// <summary>The alarm going off whose intent has this action: its PendingIntent is sent as Android does (broadcast,
        /// service or activity); a one-time alarm is gone then, a repeating one stays set for its next time. False when none.</summary>
        public bool Fire(string action)
        {
            AlarmManager manager = AlarmService;
            AlarmManager.Alarm alarm;
            lock (manager.Alarms)
            {
                alarm = manager.Alarms.OrderBy(a => a.TriggerAtMillis).FirstOrDefault(a => a.Operation.Intent?.Action == action);
                if (alarm == null) return false;
                if (alarm.IntervalMillis > 0) alarm.TriggerAtMillis += alarm.IntervalMillis;
                else manager.Alarms.Remove(alarm);
            }
            Send(alarm.Operation, new Intent(alarm.Operation.Intent));
            return true;
        }

        // App widgets: the app's AppWidgetProviders are the [BroadcastReceiver] classes that take APPWIDGET_UPDATE and name
        // their provider info xml in an "android.appwidget.provider" [MetaData].

        private int lastWidgetId;

        private IEnumerable<Type> WidgetProviders()
        {
            return TypesWith<BroadcastReceiverAttribute>().Where(t => typeof(AppWidgetProvider).IsAssignableFrom(t)
                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(AppWidgetManager.ActionAppwidgetUpdate))
                && t.GetCustomAttributes<MetaDataAttribute>().Any(m => m.Name == AppWidgetManager.MetaDataAppwidgetProvider && m.Resource != null
                    && m.Resource.StartsWith("@xml/") && File.Exists(Path.Combine(ResourcesDir, "xml", m.Resource.Substring(5) + ".xml"))));
        }

        /// <summary>Places a widget of the provider whose class name has this word (e.g. "simple") on the home screen, as
        /// Android does: a new id, APPWIDGET_ENABLED when it is the provider's first widget, then APPWIDGET_UPDATE with the id.</summary>
        public int AddWidget(string name)
        {
            List<Type> found = WidgetProviders().Where(t => t.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (found.Count != 1) throw new ArgumentException(found.Count + " widget providers match " + name + ": " + string.Join(", ", WidgetProviders().Select(t => t.Name)));
            ComponentName provider = NameOf(found[0]);
            AppWidgetManager manager = AppWidgetManager.GetInstance(Context);
            int id;
            bool first;
            lock (manager.Providers)
            {
                first = !manager.Providers.Values.Contains(provider);
                id = ++lastWidgetId;
                manager.Providers[id] = provider;
            }
            if (first) SendBroadcast(new Intent(AppWidgetManager.ActionAppwidgetEnabled) { Component = provider });
            SendBroadcast(new Intent(AppWidgetManager.ActionAppwidgetUpdate) { Component = provider }.PutExtra(AppWidgetManager.ExtraAppwidgetIds, new[] { id }));
            return id;
        }

        /// <summary>The widgets placed, by id: the provider's class and the texts of the views it last gave the widget.</summary>
        public string Widgets()
        {
            AppWidgetManager manager = AppWidgetManager.GetInstance(Context);
            List<string> lines = new List<string>();
            lock (manager.Providers)
            {
                foreach (var p in manager.Providers.OrderBy(p => p.Key))
                    lines.Add("widget " + p.Key + " " + ComponentType(p.Value).Name + (manager.Views.TryGetValue(p.Key, out RemoteViews views) ? ViewTexts(views) : " (no views)"));
            }
            return lines.Count == 0 ? "no widgets" : string.Join("\n", lines);
        }

        /// <summary>A tap on a widget: the click PendingIntent of the outermost view that has one is sent. False when none.</summary>
        public bool TapWidget(int id)
        {
            AppWidgetManager manager = AppWidgetManager.GetInstance(Context);
            RemoteViews views;
            lock (manager.Providers) manager.Views.TryGetValue(id, out views);
            if (views == null) return false;
            foreach (View v in Tree(views.Apply(Context, null)))
            {
                if (views.ClickIntents.TryGetValue(v.Id, out PendingIntent p))
                {
                    Send(p, new Intent(p.Intent));
                    return true;
                }
            }
            return false;
        }

        /// <summary>What a RemoteViews shows once applied: a line per TextView with a text and per ImageView whose bitmap
        /// has texts drawn on it, named by id.</summary>
        private string ViewTexts(RemoteViews views)
        {
            StringBuilder s = new StringBuilder();
            foreach (View v in Tree(views.Apply(Context, null)))
            {
                string name = ResourceName("Id", v.Id) ?? v.GetType().Name;
                if (v is TextView t && !string.IsNullOrEmpty(t.Text))
                    s.Append("\n  ").Append(name).Append(" \"").Append(t.Text).Append('"');
                if (v is ImageView i && i.ImageBitmap != null && i.ImageBitmap.DrawnTexts.Count > 0)
                    s.Append("\n  ").Append(name).Append(" drawn ").Append(string.Join(" ", i.ImageBitmap.DrawnTexts.Select(d => "\"" + d.text + "\"")));
            }
            return s.ToString();
        }

        // Commands

        /// <summary>alarms, fire ACTION, widget add NAME, widget tap N, widgets.</summary>
        private string CommandAlarms(string[] a)
        {
            switch (a[0])
            {
                case "alarms":
                    var alarms = Alarms;
                    return alarms.Count == 0 ? "no alarms" : string.Join("\n", alarms.Select(x => "alarm " + x.type + " " + x.time.ToString("yyyy-MM-dd HH:mm:ss")
                        + (x.interval > TimeSpan.Zero ? " every " + x.interval.TotalMinutes + " min" : "") + ": " + x.kind + " "
                        + (x.intent.Action ?? "") + (x.intent.Component != null ? " " + x.intent.Component.ClassName : "")));
                case "fire":
                    if (a.Length < 2) return "usage: fire ACTION";
                    return Fire(a[1]) ? "alarm " + a[1] + " went off" : "no alarm for " + a[1];
                case "widget":
                    if (a.Length < 3 || (a[1] != "add" && a[1] != "tap")) return "usage: widget add simple|complex | widget tap N";
                    if (a[1] == "add")
                    {
                        try { return "widget " + AddWidget(a[2]) + " placed"; }
                        catch (ArgumentException e) { return e.Message; }
                    }
                    return int.TryParse(a[2], out int id) && TapWidget(id) ? "" : "no widget " + a[2] + " to tap";
                default:
                    return Widgets();
            }
        }
    }
}
