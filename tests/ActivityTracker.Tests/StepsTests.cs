/*
 * Drives step-counter, activity-detection and system broadcast events into a booted device. The
 * tests check the main screen, the notifications, AppState and the Data.xml file that Data reads.
 * HourOf builds the start of a saved hour line, so the checks match its hour and step count
 * without the time attribute.
 */
using System;
using Android.Host;

namespace ActivityTracker.Tests
{
    public class StepsTests
    {
        /// <summary>
        /// Leaves out the time attribute that TestDevice.Hour writes, so a match does not depend on
        /// the minutes recorded.
        /// </summary>
        private static string HourOf(DateTime t, int steps) { return string.Format("date=\"{0:yyyy-MM-dd HH}:00\" steps=\"{1}\"", t, steps); }

        [Fact]
        public void StepCounterEventsReachMainScreenNotificationAndDataXml()
        {
            Device device = TestDevice.StartOnMain();
            Assert.Contains("labelStepsValue TextView \"10\"", device.Command("steps 10"));
            // The first steps of an hour show up in Data.xml without a shutdown.
            Assert.Contains(HourOf(DateTime.Now, 10), TestDevice.Data(device));   // a new hour is saved at once

            string main = device.Command("steps 25");
            Assert.Contains("labelStepsValue TextView \"35\"", main);
            // 35 steps at the profile's defaults give 2 kcal.
            Assert.Contains("labelCaloriesVal TextView \"2\"", main);
            string shade = device.Command("notifications");
            Assert.Contains("notification 1 ongoing \"Today: 35 steps\"", shade);
            Assert.Contains("tvNotifLeftStat \"35\"", shade);

            device.Shutdown();
            // Shutdown writes the running count, so the file now holds 35 for this hour rather
            // than the first 10.
            Assert.Contains(HourOf(DateTime.Now, 35), TestDevice.Data(device));
            Assert.Contains("labelStepsValue TextView \"35\"", TestDevice.Start(dir: device.DataDir).Screen());
        }

        [Fact]
        public void StepsInANewHourStartANewRecordAndTheEarlierHourKeepsItsSteps()
        {
            DateTime earlier = DateTime.Now.AddHours(-1);
            Device device = TestDevice.StartOnMain(folder => TestDevice.WriteData(folder, TestDevice.Hour(earlier, 400)));
            device.Command("steps 30");
            string main = device.Command("steps 20");
            // Across midnight the earlier hour is yesterday's and today starts from zero.
            int today = earlier.Date == DateTime.Today ? 450 : 50;
            Assert.Contains("labelStepsValue TextView \"" + today + "\"", main);

            device.Shutdown();
            string data = TestDevice.Data(device);
            Assert.Contains(HourOf(DateTime.Now, 50), data);
            Assert.Contains(HourOf(earlier, 400), data);
            // Data.xml lists hours newest first, so the current hour's line comes before the
            // earlier one.
            Assert.True(data.IndexOf(HourOf(DateTime.Now, 50)) < data.IndexOf(HourOf(earlier, 400)), "newest hour first");
        }

        [Fact]
        public void ProgressNoticesPostOnceADayAtHalfAndFullGoal()
        {
            // Shown yesterday: allowed again today. The default goal is 21000 a week, 3000 a day.
            Device device = TestDevice.Start(settings: () => AppState.Get.DailyProgress50LastShownDate = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd 00:00"));

            device.Command("steps 1400");
            // The default daily goal is 3000, so half is 1500. At 1400 steps notification id 2 is
            // not yet posted.
            Assert.False(device.Notifications.ContainsKey(2));
            device.Command("steps 200");
            // 1600 steps crosses half the goal, and the shown date moves to today.
            Android.App.Notification half = device.Notifications[2];
            Assert.Contains("notification 2 \"You're almost there!\"", device.Command("notifications"));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd 00:00"), AppState.Get.DailyProgress50LastShownDate);
            device.Command("steps 100");
            // Still the same object: a second half-goal notice is not posted the same day.
            Assert.Same(half, device.Notifications[2]);

            // 3100 steps reaches the 3000 goal, so id 2 is replaced by the full-goal notice.
            device.Command("steps 1400");
            Android.App.Notification full = device.Notifications[2];
            Assert.Contains("notification 2 \"You reached your daily goal!\"", device.Command("notifications"));
            device.Command("steps 500");
            Assert.Same(full, device.Notifications[2]);
        }

        [Fact]
        public void DetectedActivityStartsOrStopsTheStopwatchForActiveTime()
        {
            Device device = TestDevice.StartOnMain();
            device.Command("steps 10");
            device.Command("activity still 90");
            device.Command("activity on_foot 40");   // under 50 %: not passed on
            device.Command("wait 1000");
            device.Command("steps 20");
            // TodayActiveTime is in minutes, so it is scaled to seconds here. The still second
            // adds under half a second.
            Assert.True(AppState.Get.TodayActiveTime * 60 < 0.5f, "still: no active time");

            device.Command("activity still 90");
            // At 90 % on foot the detection is passed on to its one subscriber and the stopwatch
            // runs.
            Assert.Contains("sent to 1 subscriber", device.Command("activity on_foot 90"));
            device.Command("wait 1000");
            device.Command("steps 20");
            // One waited second while on foot has to count almost in full.
            Assert.True(AppState.Get.TodayActiveTime * 60 >= 0.9f, "on foot: the second counts");

            // A confident vehicle detection pauses the step counting.
            int steps = AppState.Get.TodayStepsCount;
            device.Command("activity in_vehicle 90");
            device.Command("steps 50");
            Assert.Equal(steps, AppState.Get.TodayStepsCount);
        }

        [Fact]
        public void BootStartsTheServiceAndShutdownSavesTheData()
        {
            // Boot only starts the device and does not launch the app, so no service has read
            // Data.xml yet.
            Device device = TestDevice.Boot(folder => TestDevice.WriteData(folder, TestDevice.Hour(DateTime.Now, 100)));
            // A shutdown before the service has loaded the data leaves Data.xml as it is.
            device.Command("broadcast android.intent.action.ACTION_SHUTDOWN");
            Assert.Contains(HourOf(DateTime.Now, 100), TestDevice.Data(device));
            device.Command("steps 50");   // before the service runs: only the total since boot moves
            Assert.Contains("no notifications", device.Command("notifications"));

            device.Command("broadcast android.intent.action.BOOT_COMPLETED");
            // The 50 steps taken before the service started are not added, so today shows 100.
            Assert.Contains("notification 1 ongoing \"Today: 100 steps\"", device.Command("notifications"));
            device.Command("steps 5");
            Assert.Contains(HourOf(DateTime.Now, 100), TestDevice.Data(device));
            device.Command("broadcast android.intent.action.ACTION_SHUTDOWN");
            // The 5 new steps reach the file only at shutdown: 100 + 5 = 105.
            Assert.Contains(HourOf(DateTime.Now, 105), TestDevice.Data(device));
        }
    }
}
