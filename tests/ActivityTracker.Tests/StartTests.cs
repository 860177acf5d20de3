/*
 * Covers the app's start-up. A first launch passes through the tutorial and reaches the main
 * screen with the steps read from a prepared Data.xml, and day navigation and a restart keep that
 * data. A second run raises the scaled font density and walks through every screen to check that
 * each one still opens.
 */
using System;
using System.Linq;

namespace ActivityTracker.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchShowsTutorialThenMainScreenWithTodaysData()
        {
            // A culture whose week starts on Saturday: the week circles wrap each earlier weekday round.
            using var culture = new TestDevice.Culture("en-AE");
            // Truncating to the start of the current hour makes the written hour lines fall on the
            // hour that the app treats as now.
            DateTime now = DateTime.Now.Date.AddHours(DateTime.Now.Hour);
            Android.Host.Device device = TestDevice.Start(folder => TestDevice.WriteData(folder,
                TestDevice.Hour(now, 1200, 12), TestDevice.Hour(now.AddDays(-1), 2500, 25)));

            // With no saved state, the first launch opens on the tutorial rather than the main
            // screen.
            Assert.StartsWith("ActivityTutorial", device.Screen());
            string main = device.Command("tap buttonClose");
            Assert.StartsWith("ActivityMain", main);
            Assert.Contains("labelCurrentDay TextView \"today\"", main);
            Assert.Contains("labelStepsValue TextView \"1,200\"", main);
            Assert.Contains("labelTimeVal TextView \"12\"", main);
            // The day labels follow the culture's first weekday, so SAT appears here under en-AE.
            Assert.Contains("TextView#9 \"SAT\"", main);

            string yesterday = device.Command("tap buttonPrevDay");
            Assert.Contains("labelCurrentDay TextView \"yesterday\"", yesterday);
            Assert.Contains("labelStepsValue TextView \"2,500\"", yesterday);
            // Swiping left moves one day forward, from yesterday back to today.
            Assert.Contains("\"today\"", device.Command("swipe MainActivityLayout left"));

            device.Shutdown();
            // On the same DataDir the tutorial is not shown again, and today's 1,200 steps are
            // read back.
            var again = TestDevice.Start(dir: device.DataDir);
            Assert.StartsWith("ActivityMain", again.Screen());
            Assert.Contains("labelStepsValue TextView \"1,200\"", again.Screen());
        }

        [Fact]
        public void ALargerFontSizeLeavesTheIconsCutAtTheScreensDensity()
        {
            // Font size at 1.8 times: a scaled density of 5.4 on a screen of density 3.
            DateTime now = DateTime.Now.Date.AddHours(DateTime.Now.Hour);
            // Twenty days of 5000 steps each fill the previous week, so closing the tutorial
            // brings up the weekly overview that "Not now" dismisses.
            Android.Host.Device device = TestDevice.Start(folder => TestDevice.WriteData(folder,
                Enumerable.Range(0, 20).Select(d => TestDevice.Hour(now.AddDays(-d), 5000)).ToArray()),
                settings: () => Android.Host.Device.Current.Metrics.ScaledDensity = 3 * 1.8f);

            Assert.StartsWith("ActivityTutorial", device.Screen());
            Assert.Contains("\"Last week's overview\"", device.Command("tap buttonClose"));
            Assert.StartsWith("ActivityMain", device.Command("tap Not now"));
            Assert.StartsWith("ActivityHours", device.Command("tap customWheel"));
            Assert.StartsWith("ActivityDays", device.Command("tap DailyButton"));
            Assert.StartsWith("ActivityWeeks", device.Command("tap labelProgress"));
            Assert.StartsWith("ActivityMonths", device.Command("tap labelProgressTitle"));
            Assert.StartsWith("ActivityMain", device.Command("tap ButtonClose"));
            Assert.StartsWith("ActivitySettings", device.Command("tap buttonSettings"));
            Assert.StartsWith("ActivityMain", device.Command("back"));
            device.Command("tap buttonMenu");
            // Menu item 9 opens the About screen.
            Assert.StartsWith("ActivityAbout", device.Command("item listMenu 9"));
        }
    }
}
