using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Host;
using ActivityTracker;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActivityTracker.Tests
{
    /// <summary>A device booted on a new data folder, with the app's AppState started afresh.</summary>
    public static class TestDevice
    {
        /// <summary>Last week's overview is due from 10:00 of the week's first day, so no culture shows it
        /// on a Sunday before 10:00: a run that starts then, or within the hour before, sees its local
        /// time zone moved 12 hours on (to 12 hours back where no zone is that far ahead).</summary>
        [ModuleInitializer]
        internal static void LeaveSundayMorning()
        {
            DateTime soon = DateTime.Now.AddHours(1);
            if (soon.DayOfWeek != DayOfWeek.Sunday || soon.Hour >= 11) return;
            int hours = (int)Math.Round(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours) + 12;
            if (hours > 14) hours -= 24;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (hours > 0 ? "-" : "+") + Math.Abs(hours));
            TimeZoneInfo.ClearCachedData();
        }

        public static Device Boot(Action<string> prepareFiles = null, string dir = null)
        {
            dir ??= Path.Combine(Path.GetTempPath(), "at-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "home", "Documents"));
            prepareFiles?.Invoke(Path.Combine(dir, "home", "Documents"));
            Device device = Device.Boot(dir, typeof(AppState).Assembly);
            typeof(AppState).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // A new app process: MotionService has not seen a step counter reading yet.
            typeof(Engine.MotionService).GetField("baseStepCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
            return device;
        }

        /// <summary>Boots on the folder and starts the app as the device program does; settings, if
        /// given, sets the app's state first as a user's earlier choices would have.</summary>
        public static Device Start(Action<string> prepareFiles = null, string dir = null, Action settings = null)
        {
            Device device = Boot(prepareFiles, dir);
            settings?.Invoke();
            device.Launch();
            device.Pump();
            return device;
        }

        /// <summary>Starts the app and closes the tutorial that a first launch opens on.</summary>
        public static Device StartOnMain(Action<string> prepareFiles = null, string dir = null)
        {
            Device device = Start(prepareFiles, dir);
            if (device.Screen().StartsWith("ActivityTutorial")) device.Command("tap buttonClose");
            return device;
        }

        /// <summary>Data.xml with the current hour holding these steps.</summary>
        public static Action<string> Today(int steps, float minutes = 0)
        {
            return folder => WriteData(folder, Hour(DateTime.Now, steps, minutes));
        }

        /// <summary>Pumps the device half a second at a time, for up to 40 s, until seen holds of its screen.</summary>
        public static string WaitFor(Device device, Func<string, bool> seen)
        {
            string screen = device.Screen();
            for (int i = 0; i < 80 && !seen(screen); i++) screen = device.Command("wait 500");
            return screen;
        }

        public static string Data(Device device) { return File.ReadAllText(Path.Combine(device.FilesDir, "Data.xml")); }

        /// <summary>A Data.xml hour line, as DataIO writes it.</summary>
        public static string Hour(DateTime time, int steps, float minutes = 0)
        {
            return string.Format(CultureInfo.InvariantCulture,
                "<hour date=\"{0:yyyy-MM-dd HH}:00\" steps=\"{1}\" time=\"{2}\" />", time, steps, minutes);
        }

        public static void WriteData(string folder, params string[] hours)
        {
            File.WriteAllText(Path.Combine(folder, "Data.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<hours>\n" + string.Join("\n", hours) + "\n</hours>\n");
        }

        /// <summary>Sets the current culture, whose locale the app reads, until disposed.</summary>
        public sealed class Culture : IDisposable
        {
            private readonly CultureInfo saved = CultureInfo.CurrentCulture, savedUi = CultureInfo.CurrentUICulture;

            public Culture(string name) { CultureInfo.CurrentCulture = new CultureInfo(name); }

            public void Dispose() { CultureInfo.CurrentCulture = saved; CultureInfo.CurrentUICulture = savedUi; }
        }
    }
}
