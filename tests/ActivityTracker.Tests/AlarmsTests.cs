using System;
using System.Globalization;
using System.Linq;
using Android.Host;

namespace ActivityTracker.Tests
{
    public class AlarmsTests
    {
        /// <summary>Data.xml hours: the current hour of each of the last n days (today included), with these steps.</summary>
        private static Action<string> Days(int n, int steps)
        {
            DateTime hour = DateTime.Now.Date.AddHours(DateTime.Now.Hour);
            return folder => TestDevice.WriteData(folder, Enumerable.Range(0, n).Select(d => TestDevice.Hour(hour.AddDays(-d), steps, 10)).ToArray());
        }

        private static (DateTime time, TimeSpan interval) Alarm(Device device, string action)
        {
            var alarm = device.Alarms.Single(a => a.intent.Action == action);
            Assert.Equal("broadcast", alarm.kind);
            return (alarm.time, alarm.interval);
        }

        [Fact]
        public void AlarmsGoOffAsDailyReminderWeeklyNoticeAndWeeklyOverviewThatOpensTheWeeks()
        {
            // The week starts on Sunday: last week's overview is due from its 10:00 (a run is moved off Sunday morning).
            using (new TestDevice.Culture("en-US"))
            {
                Device device = TestDevice.Start(Days(20, 1000));
                string overview = device.Command("tap buttonClose");
                Assert.StartsWith("CustomAlert", overview);
                Assert.Contains("titleLabel TextView \"Last week's overview\"", overview);
                Assert.Contains("\"STEPS LAST WEEK\"", overview);
                Assert.StartsWith("ActivityMain", device.Command("tap Not now"));

                string alarms = device.Command("alarms");
                Assert.Contains(": broadcast DailyNotificationsAlarm", alarms);
                Assert.Contains(": broadcast MidnightNotificationsAlarm", alarms);
                Assert.Contains(": broadcast WeeklyNotificationAlarm", alarms);

                Assert.StartsWith("alarm DailyNotificationsAlarm went off", device.Command("fire DailyNotificationsAlarm"));
                Assert.Contains("notification 2 \"Here are your stats for today\"", device.Command("notifications"));

                // A week on, the weekly alarm posts its notice and brings the overview up on the main screen.
                AppState.Get.WeeklyOverviewLastShownDate = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd HH:00", CultureInfo.InvariantCulture);
                Assert.Contains("titleLabel TextView \"Last week's overview\"", device.Command("fire WeeklyNotificationAlarm"));
                Assert.Contains("notification 2 \"Here are your stats for this week\"", device.Command("notifications"));
                Assert.StartsWith("ActivityWeeks", device.Command("tap See more"));
                // The weeks screen answers the main screen: a long press on the oldest week opens its days.
                Assert.StartsWith("ActivityDays", device.Command("longpress castle 60 300"));
            }
        }

        [Fact]
        public void AlarmsAreSetForEightPmMidnightAndTheFirstWeekdayAtTenAndStaySet()
        {
            // The week starts on Monday.
            using (new TestDevice.Culture("en-GB"))
            {
                Device device = TestDevice.StartOnMain();

                // Hourly repeats from the next 20:00 (the code drops the part of a second).
                DateTime eightPm = DateTime.Today.AddHours(DateTime.Now.Hour >= 20 ? 44 : 20);
                var daily = Alarm(device, "DailyNotificationsAlarm");
                Assert.InRange(daily.time, eightPm.AddSeconds(-1), eightPm);
                Assert.Equal(TimeSpan.FromHours(1), daily.interval);

                // The next Monday 10:00: today's until 10:00 has passed, else a week on.
                DateTime tenAm = DateTime.Today.AddHours(10);
                while (tenAm.DayOfWeek != DayOfWeek.Monday || tenAm <= DateTime.Now) tenAm = tenAm.AddDays(1);
                var weekly = Alarm(device, "WeeklyNotificationAlarm");
                Assert.InRange(weekly.time, tenAm.AddSeconds(-1), tenAm);
                Assert.Equal(TimeSpan.FromHours(1), weekly.interval);

                // Midnight is exact and once; going off, its handler sets the next one.
                Assert.Equal((DateTime.Today.AddDays(1), TimeSpan.Zero), Alarm(device, "MidnightNotificationsAlarm"));
                device.Command("fire MidnightNotificationsAlarm");
                Assert.Equal((DateTime.Today.AddDays(1), TimeSpan.Zero), Alarm(device, "MidnightNotificationsAlarm"));
                Assert.Equal(3, device.Alarms.Count);
            }
        }

        [Fact]
        public void WeeklyOverviewNeedsFourteenDaysAndShowsOnceAWeek()
        {
            // As above: the week starts on Sunday.
            using (new TestDevice.Culture("en-US"))
            {
                Device device = TestDevice.Start(Days(13, 1000));
                Assert.StartsWith("ActivityMain", device.Command("tap buttonClose"));
                Assert.StartsWith("ActivityMain", device.Command("fire WeeklyNotificationAlarm").Split('\n')[1]);
                Assert.Contains("notification 2 \"Here are your stats for this week\"", device.Command("notifications"));
                device.Shutdown();

                device = TestDevice.Start(Days(14, 1000));
                Assert.StartsWith("CustomAlert", device.Command("tap buttonClose"));
                device.Command("tap Not now");
                Assert.StartsWith("ActivityMain", device.Command("fire WeeklyNotificationAlarm").Split('\n')[1]);
            }
        }

        [Fact]
        public void MidnightAlarmStartsTheNewDayWhenTheLatestHourIsYesterdays()
        {
            DateTime yesterday = DateTime.Today.AddHours(-1);
            Device device = TestDevice.StartOnMain(folder => TestDevice.WriteData(folder, TestDevice.Hour(yesterday, 800)));

            // Going off on a day that already has its hour, the alarm changes nothing.
            int hours = AppState.Get.HoursArray.Count;
            device.Command("fire MidnightNotificationsAlarm");
            Assert.Equal(hours, AppState.Get.HoursArray.Count);

            // As it was just before midnight: yesterday's hour is the latest and holds today's count.
            AppState.Get.HoursArray.RemoveAt(0);
            AppState.Get.TodayStepsCount = 800;
            string main = device.Command("fire MidnightNotificationsAlarm");
            Assert.Contains("labelStepsValue TextView \"0\"", main);
            Assert.Equal(0, AppState.Get.TodayStepsCount);
            Assert.Equal((0, DateTime.Today.Day), (AppState.Get.HoursArray[0].steps, AppState.Get.HoursArray[0].day));
            Assert.Contains("notification 1 ongoing \"Today: 0 steps\" \"yesterday: 800 steps\"", device.Command("notifications"));
        }
    }
}
