/*
 * Exercises the settings screens of a booted test device through text commands. Each test checks
 * that a choice reaches AppState, what the main screen and notifications then show, and, after a
 * restart on the same data folder, what is reloaded. Pick fills and confirms a number-picker
 * dialog, and Field reads a view's internal field by reflection. Receiver records broadcast
 * actions in the order they arrive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Host;

namespace ActivityTracker.Tests
{
    public class SettingsTests
    {
        private class Receiver : BroadcastReceiver
        {
            public readonly List<string> Actions = new List<string>();
            /// <summary>
            /// One instance is registered for both filters, so Actions is a single ordered log of
            /// both actions, and the tests can check their order and total count.
            /// </summary>
            public override void OnReceive(Context context, Intent intent) { Actions.Add(intent.Action); }
        }

        private static T Field<T>(object o, string name)
        {
            // Type.GetField searches only the runtime type, so a private field declared on a base
            // class is not found. A missing name gives null, and the GetValue call then throws
            // NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        /// <summary>
        /// Taps the row that opens the dialog and sets NumberPicker#1, #2 and so on to the values
        /// in order. It returns the screen text from the OK tap, so callers can assert on the row's
        /// new label.
        /// </summary>
        private static string Pick(Device device, string row, params int[] values)
        {
            device.Command("tap " + row);
            for (int i = 0; i < values.Length; i++) device.Command("set NumberPicker#" + (i + 1) + " " + values[i]);
            return device.Command("tap buttonOk");
        }

        [Fact]
        public void GoalAndUnitsFromSettingsReachTheMainScreenAndStay()
        {
            // Today's hour holds 600 steps, which is the numerator of the circle fraction checked
            // below.
            Device device = TestDevice.StartOnMain(TestDevice.Today(600));
            string settings = device.Command("tap buttonSettings");
            Assert.StartsWith("ActivitySettings", settings);
            // 21,000 is the weekly goal before any pick, so the goal row shows it when the page
            // opens.
            Assert.Contains("\"21,000\"", settings);

            // Goal picker: index 2 is 3 x 3500 a week.
            Assert.Contains("\"10,500\"", Pick(device, "Daily step goal", 2));
            // A tap on the segment already selected keeps its value.
            Assert.Contains("ToggleButton#1 \"Metric\" checked", device.Command("tap Metric"));
            // Metric is still selected here. The Imperial tap below stores false, and both the MI
            // label and the restart checks depend on that.
            Assert.True(AppState.Get.MetricSystem);
            Assert.Contains("ToggleButton#2 \"Imperial\" checked", device.Command("tap Imperial"));

            string main = device.Command("tap button_settings_close");
            Assert.StartsWith("ActivityMain", main);
            Assert.Contains("labelDistanceUnit TextView \"MI\"", main);
            Assert.Equal(10500, AppState.Get.TargetWeeklySteps);
            // The wheel's daily target is the weekly goal over seven days: 10500 / 7 = 1500.
            Assert.Equal(1500, Field<int>(device.FindShown("customWheel"), "dailyTarget"));
            List<float> circles = Field<List<float>>(device.FindShown("customCircles"), "values");
            // One circle holds today's share of that target: 600 / 1500 = 0.4.
            Assert.Contains(600f / 1500f, circles);

            device.Shutdown();
            // Boot clears AppState's static instance, so after this restart the goal and unit can
            // only come from what was saved in DataDir.
            Device again = TestDevice.Start(dir: device.DataDir);
            Assert.Contains("labelDistanceUnit TextView \"MI\"", again.Screen());
            Assert.Equal(10500, AppState.Get.TargetWeeklySteps);
            Assert.False(AppState.Get.MetricSystem);
        }

        [Fact]
        public void ImperialPickersStoreMetricValuesThatToolkitUses()
        {
            Device device = TestDevice.StartOnMain();
            device.Command("tap buttonSettings");
            device.Command("tap Imperial");
            string profile = device.Command("tap Personal profile");
            // 80 kg and 175 cm stored: the pickers open on 176.4 lbs and 5' 9".
            Assert.Contains("\"176.4 lbs\"", profile);
            Assert.Contains("\"5' 9\"\"", profile);

            Pick(device, "Weight", 100, 5);     // 160.5 lbs
            Pick(device, "Height", 60);         // 6' 0"
            Pick(device, "Step length", 20);    // 28"
            // Weight is stored in kilograms: 160.5 lbs × 0.453592 ≈ 72.8 kg, compared to three
            // decimal places.
            Assert.Equal(160.5f * 0.453592f, AppState.Get.UserWeight, 3);
            // 6' 0" is 72 inches, or 182.88 cm, and the expected value is the whole 182. Likewise
            // 28" is 71.12 cm and is expected as 71.
            Assert.Equal(182f, AppState.Get.UserHeight);
            Assert.Equal(71f, AppState.Get.UserStepLength);

            // Back on the profile page the stored kilograms and centimetres read as the values picked.
            device.Command("tap buttonBack");
            profile = device.Command("tap Personal profile");
            // The stored kilograms and centimetres have to convert back to exactly the picked
            // 160.5 lbs and 28", not to a neighbouring value.
            Assert.Contains("\"160.5 lbs\"", profile);
            Assert.Contains("\"28\"\"", profile);
        }

        [Fact]
        public void MetricPickersStoreTheirValuesAndAutoStepLengthIsZero()
        {
            Device device = TestDevice.StartOnMain();
            device.Command("tap buttonSettings");
            device.Command("tap Personal profile");
            Pick(device, "Weight", 42, 5);      // 72.5 kg
            Pick(device, "Height", 130);        // 180 cm
            Assert.Equal(72.5f, AppState.Get.UserWeight, 3);
            Assert.Equal(180f, AppState.Get.UserHeight);

            Pick(device, "Step length", 50);    // 70 cm
            Assert.Equal(70f, AppState.Get.UserStepLength);
            // Step-length index 0 reads "Auto", and the stored length is then 0 rather than a
            // measured value.
            Assert.Contains("\"Auto\"", Pick(device, "Step length", 0));
            Assert.Equal(0f, AppState.Get.UserStepLength);
        }

        [Fact]
        public void NotificationSwitchesStoreAndBroadcastButProRowsOnlyOfferThePurchase()
        {
            Device device = TestDevice.StartOnMain();
            Receiver receiver = new Receiver();
            // Both settings actions go into one list, so the checks below can count every
            // broadcast across the two pages.
            device.Context.RegisterReceiver(receiver, new IntentFilter("AppNotificationSetting"));
            device.Context.RegisterReceiver(receiver, new IntentFilter("AppMainNotificationSetting"));
            device.Command("tap buttonSettings");
            device.Command("tap Reminders");

            // Switch#2 turns reminders off. That stores false and sends exactly one
            // AppNotificationSetting broadcast.
            Assert.Contains("Switch#2 unchecked", device.Command("tap Switch#2"));
            Assert.False(AppState.Get.AppNotifications);
            Assert.Equal(new[] { "AppNotificationSetting" }, receiver.Actions);
            // Reminders off cancel the daily alarm; on again, it is set again.
            Assert.DoesNotContain("DailyNotificationsAlarm", device.Command("alarms"));
            device.Command("tap Switch#2");
            // Checking the switch again sends a second broadcast, which is why the count below is
            // 2.
            Assert.Contains("DailyNotificationsAlarm", device.Command("alarms"));

            // Daily goal progress (PRO): a free user gets the purchase dialog and nothing is stored or sent.
            Assert.Contains("\"Upgrade to Pro\"", device.Command("tap Switch#3"));
            Assert.True(AppState.Get.DailyProgressNotification);
            // Still two broadcasts, so the PRO tap sent nothing.
            Assert.Equal(2, receiver.Actions.Count);
            device.Command("back");

            device.Command("tap buttonBack");
            device.Command("tap Status bar notification");
            Assert.Contains("\"Upgrade to Pro\"", device.Command("tap Left statistic (PRO)"));
            device.Command("back");
            // The left statistic keeps index 0 because no purchase was made.
            Assert.Equal(0, AppState.Get.MainNotifLeftStat);

            // Text only: stored, and the ongoing notification is posted again without its custom view.
            Assert.NotNull(device.Notifications[1].ContentView);
            device.Command("tap Switch#1");
            Assert.True(AppState.Get.MainNotifTextOnly);
            Assert.Contains("AppMainNotificationSetting", receiver.Actions);
            Assert.Null(device.Notifications[1].ContentView);
        }
    }
}
