/*
 * Covers the simple and complex home-screen widgets. They show today's steps and side statistics,
 * follow new step-counter readings, apply the stats chosen in AppState after a "WidgetSetting"
 * broadcast, and open the main activity when tapped. A transparency stored as a percent is
 * rewritten as its index once a widget is placed.
 */
using System;
using System.Linq;
using Android.Host;
using ActivityTracker.Interface;

namespace ActivityTracker.Tests
{
    public class WidgetsTests
    {
        [Fact]
        public void PlacedWidgetsShowTodaysStepsFollowTheCounterAndOpenTheAppWhenTapped()
        {
            // The app is not running: placing a widget starts the counting service.
            Device device = TestDevice.Boot(TestDevice.Today(1234, 10));
            Assert.StartsWith("widget 1 placed", device.Command("widget add simple"));
            Assert.StartsWith("widget 2 placed", device.Command("widget add complex"));
            string widgets = device.Command("widgets");
            Assert.Contains("widget 1 WidgetSimple\n  stepsText \"1,234\"", widgets);
            // With 1234 steps and 10 minutes, the complex widget draws 56 KCAL on the left, 1,234
            // STEPS in the centre and 0.9 KM on the right.
            Assert.Contains("widget 2 WidgetComplex\n  backgroundImageView drawn \"56\" \"KCAL\"\n  clockView drawn \"1,234\" \"STEPS\"\n  backgroundImageView drawn \"0.9\" \"KM\"", widgets);

            device.Command("steps 100");
            widgets = device.Command("widgets");
            Assert.Contains("stepsText \"1,334\"", widgets);
            Assert.Contains("clockView drawn \"1,334\" \"STEPS\"", widgets);

            // No activity exists yet, so the widget's tap has to be what starts ActivityMain.
            Assert.Empty(device.Activities);
            device.Command("widget tap 2");
            Assert.Contains(device.Activities, a => a is ActivityMain);
        }

        [Fact]
        public void ComplexWidgetSideStatsFollowTheWidgetSettings()
        {
            Device device = TestDevice.StartOnMain(TestDevice.Today(2000, 10));
            device.Command("widget add complex");

            // As the widget settings page does: store the choice, then broadcast "WidgetSetting".
            AppState.Get.TodayWidgetLeftStat = 2;
            AppState.Get.TodayWidgetRightStat = 1;
            AppState.Get.MetricSystem = false;
            device.Command("broadcast WidgetSetting");
            string[] lines = device.Command("widgets").Split('\n');
            Assert.Equal(new[] { "  backgroundImageView drawn \"10\" \"MIN\"", "  clockView drawn \"2,000\" \"STEPS\"" }, lines.Skip(1).Take(2));
            // With MetricSystem off, the distance is drawn in miles.
            Assert.Matches("^  backgroundImageView drawn \"[0-9.]+\" \"MI\"$", lines[3]);

            // A stat outside 0-2 draws an empty value and unit.
            AppState.Get.TodayWidgetLeftStat = 3;
            device.Command("broadcast WidgetSetting");
            Assert.Equal("  backgroundImageView drawn \"\" \"\"", device.Command("widgets").Split('\n')[1]);
        }

        [Fact]
        public void LegacyTransparencyPercentIsStoredBackAsItsIndex()
        {
            Device device = TestDevice.Boot();
            // 75 is a stored percent; placing a widget rewrites it as index 3.
            AppState.Get.TodayWidgetTransparency = 75;
            device.Command("widget add simple");
            Assert.Equal(3, AppState.Get.TodayWidgetTransparency);
            // The index is also written to the default preferences file under
            // TodayWidgetTransLevel. The -1 fallback would show up if the key were missing.
            Assert.Equal(3, device.GetSharedPreferences(device.PackageName + "_preferences").GetInt("TodayWidgetTransLevel", -1));

            AppState.Get.TodayWidgetTransparency = 100;
            // 100 percent maps to index 4.
            device.Command("widget add complex");
            Assert.Equal(4, AppState.Get.TodayWidgetTransparency);
        }
    }
}
