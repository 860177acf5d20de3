// Stand-in for the phone: the step counter's total since boot, the notifications shown, and Play services'
// activity recognition sending detected activities to the app's PendingIntent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.Hardware;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    public partial class Device
    {
        // Sensors: a step counter (running total since boot, 0 at boot) and an accelerometer.

        private long stepsSinceBoot;

        private SensorManager NewSensorManager()
        {
            var manager = new SensorManager(new[] { new Sensor(SensorType.StepCounter), new Sensor(SensorType.Accelerometer) });
            manager.Report(manager.GetDefaultSensor(SensorType.StepCounter), 0);
            return manager;
        }

        /// <summary>The user walks n steps: the step counter reports its new total since boot, on the main thread.</summary>
        public long Steps(int n)
        {
            SensorManager manager = (SensorManager)GetSystemService(Android.Content.Context.SensorService);
            long total = stepsSinceBoot += n;
            RunOnUiThread(() => manager.Report(manager.GetDefaultSensor(SensorType.StepCounter), total));
            return total;
        }

        // Notifications

        /// <summary>The notifications shown: the latest one per id, by id.</summary>
        public SortedDictionary<int, Notification> Notifications
        {
            get
            {
                var manager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
                lock (manager.Active) return new SortedDictionary<int, Notification>(manager.Active);
            }
        }

        /// <summary>A notification as the shade shows it: title, text, and the texts of its content view.</summary>
        public string Describe(int id, Notification n)
        {
            StringBuilder s = new StringBuilder("notification ").Append(id);
            if ((n.Flags & NotificationFlags.OngoingEvent) != 0) s.Append(" ongoing");
            foreach (string text in new[] { n.Extras.GetString(Notification.ExtraTitle), n.Extras.GetString(Notification.ExtraText) })
                if (!string.IsNullOrEmpty(text)) s.Append(" \"").Append(text).Append('"');
            if (n.ContentView != null) s.Append(ViewTexts(n.ContentView));
            return s.ToString();
        }

        // Activity recognition: Play services keeps one registration per PendingIntent.

        private readonly List<PendingIntent> activityUpdates = new List<PendingIntent>();

        public void RequestActivityUpdates(PendingIntent callback) { lock (activityUpdates) { activityUpdates.Remove(callback); activityUpdates.Add(callback); } }

        public void RemoveActivityUpdates(PendingIntent callback) { lock (activityUpdates) activityUpdates.Remove(callback); }

        /// <summary>Sends a detected activity to each registered PendingIntent, as the result extra
        /// ActivityRecognitionResult reads; returns how many got it.</summary>
        public int DetectActivity(int type, int confidence)
        {
            List<PendingIntent> targets;
            lock (activityUpdates) targets = activityUpdates.ToList();
            var result = new ActivityRecognitionResult(new DetectedActivity(type, confidence), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Environment.TickCount64);
            foreach (PendingIntent p in targets)
                Send(p, new Intent(p.Intent).PutExtra(ActivityRecognitionResult.ExtraActivityResult, result));
            return targets.Count;
        }

        /// <summary>PendingIntent.send: the intent goes to its service, its receivers or its activity.</summary>
        public void Send(PendingIntent p, Intent intent)
        {
            switch (p.TargetKind)
            {
                case PendingIntent.Kind.Service: StartService(intent); break;
                case PendingIntent.Kind.Broadcast: SendBroadcast(intent); break;
                default: intent.Flags |= ActivityFlags.NewTask; StartActivity(null, intent, -1); break;
            }
        }

        // Commands

        /// <summary>steps N, activity TYPE CONFIDENCE (a DetectedActivity name or number), notifications.</summary>
        private string CommandSensors(string[] a)
        {
            switch (a[0])
            {
                case "steps":
                    if (a.Length < 2 || !int.TryParse(a[1], out int n) || n < 0) return "usage: steps N";
                    return "step counter: " + Steps(n);
                case "activity":
                    if (a.Length < 3 || !int.TryParse(a[2], out int confidence)) return "usage: activity TYPE CONFIDENCE";
                    FieldInfo named = typeof(DetectedActivity).GetFields().FirstOrDefault(f => f.IsLiteral && string.Equals(f.Name, a[1].Replace("_", ""), StringComparison.OrdinalIgnoreCase));
                    int type = named != null ? (int)named.GetRawConstantValue() : int.TryParse(a[1], out int t) ? t : -1;
                    if (type < 0) return "no activity type " + a[1];
                    return "activity " + type + " (" + confidence + "%) sent to " + DetectActivity(type, confidence) + " subscriber(s)";
                default:
                    var shown = Notifications;
                    return shown.Count == 0 ? "no notifications" : string.Join("\n", shown.Select(p => Describe(p.Key, p.Value)));
            }
        }
    }
}
