using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Gms.Fitness;
using Android.Host;

namespace ActivityTracker.Tests
{
    public class GoogleFitTests
    {
        /// <summary>A step store line: a record at that local time.</summary>
        private static string Record(DateTime time, int steps, int minutes)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm} {1} {2}", time, steps, minutes);
        }

        [Fact]
        public void ImportFromSettingsReplacesTheHoursWithTheStoresHourlySums()
        {
            DateTime yesterday = DateTime.Today.AddDays(-1), twoDaysAgo = DateTime.Today.AddDays(-2);
            Device device = TestDevice.StartOnMain(folder => TestDevice.WriteData(folder, TestDevice.Hour(yesterday.AddHours(9), 777, 7)));
            // A record every 7 days for two years, so the 14-day windows of both years' batches have data
            // (the import stops at the sixth empty answer of a batch, and answers come in any order), and
            // the second year's batch must not ask again for the end of the first's.
            DateTime[] weekly = Enumerable.Range(0, 105).Select(w => yesterday.AddDays(-7 * w).AddHours(6)).ToArray();
            File.WriteAllLines(Path.Combine(device.DataDir, FitnessHistory.StoreFile), new[]
            {
                // Each record goes to the local clock hour it falls in, from its first minute to its last.
                Record(yesterday.AddHours(9), 1000, 10),
                Record(yesterday.AddHours(9).AddMinutes(59), 500, 5),
                Record(yesterday.AddHours(17).AddMinutes(30), 3000, 30),
                Record(twoDaysAgo.AddHours(12), 2500, 25),
            }.Concat(weekly.Select(h => Record(h, 100, 1))));
            device.Command("tap buttonSettings");
            device.Command("tap Import from Google Fit");
            Assert.StartsWith("AlertDialog \"Please wait\"", device.Command("tap Continue"));

            // Each year's batch ends 5 s after its last answer.
            string alert = TestDevice.WaitFor(device, screen => screen.Contains("titleLabel TextView \"Import complete\""));
            Assert.StartsWith("CustomAlert", alert);
            device.Command("tap OK");
            // With more than 14 days of data, the main screen opens on last week's overview.
            Assert.Contains("\"Last week's overview\"", device.Command("back"));
            device.Command("tap Not now");
            string main = device.Command("tap buttonPrevDay");
            Assert.Contains("labelCurrentDay TextView \"yesterday\"", main);
            Assert.Contains("labelStepsValue TextView \"4,600\"", main);
            Assert.Contains("labelTimeVal TextView \"46\"", main);

            string[] hours = TestDevice.Data(device).Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("<hour ")).ToArray();
            Assert.Equal(new[]
            {
                TestDevice.Hour(yesterday.AddHours(17), 3000, 30),
                TestDevice.Hour(yesterday.AddHours(9), 1500, 15),
                TestDevice.Hour(yesterday.AddHours(6), 100, 1),
                TestDevice.Hour(twoDaysAgo.AddHours(12), 2500, 25),
            }.Concat(weekly.Skip(1).Select(h => TestDevice.Hour(h, 100, 1))), hours.Where(h => !h.Contains("steps=\"0\"")));
        }

        [Fact]
        public void ImportOfTheWholeHistoryReadsBackToLaunchAndEndsOnce()
        {
            // A record every 7 days since Google Fit's launch, so every year's batch has data, down to
            // the months left over after the whole years.
            DateTime[] weekly = Enumerable.Range(0, 700).Select(w => new DateTime(2014, 10, 1, 12, 0, 0).AddDays(7 * w)).TakeWhile(d => d < DateTime.Today).ToArray();
            Device device = TestDevice.StartOnMain();
            File.WriteAllLines(Path.Combine(device.DataDir, FitnessHistory.StoreFile), weekly.Select(h => Record(h, 100, 1)));
            device.Command("tap buttonSettings");
            device.Command("tap Import from Google Fit");
            device.Command("tap Continue");

            // Each year's batch but the last ends 5 s after its last answer.
            device.Command("wait 50000");
            Assert.StartsWith("CustomAlert", TestDevice.WaitFor(device, screen => screen.Contains("titleLabel TextView \"Import complete\"")));
            Assert.Equal(weekly.Length, TestDevice.Data(device).Split('\n').Count(l => l.Contains("steps=\"100\"")));
            Assert.StartsWith("ActivitySettings", device.Command("tap OK"));
        }

        [Fact]
        public void ImportFromTheTutorialReplacesTheHoursAndTheMainScreenShowsThem()
        {
            DateTime hour = DateTime.Now.Date.AddHours(DateTime.Now.Hour);
            Device device = TestDevice.Start(folder => TestDevice.WriteData(folder, TestDevice.Hour(DateTime.Today.AddDays(-1).AddHours(9), 777, 7)));
            // The last 24 weeks have a record each, the weeks before none: the import stops at the sixth
            // empty window, and every answer that came back before is still imported.
            File.WriteAllLines(Path.Combine(device.DataDir, FitnessHistory.StoreFile), new[] { Record(hour, 400, 4), Record(hour.AddDays(-1), 2800, 28) }
                .Concat(Enumerable.Range(1, 24).Select(w => Record(hour.AddDays(-7 * w).AddHours(-1), 100, 1))));
            for (int i = 0; i < 5; i++) device.Command("swipe viewPager left");
            device.Command("tap pageButton");
            device.Command("tap Continue");

            Assert.Contains("titleLabel TextView \"Import successful\"", TestDevice.WaitFor(device, screen => screen.Contains("\"Import successful\"")));
            Assert.Contains("pageButton Button \"Continue\"", device.Command("tap OK"));
            string data = TestDevice.Data(device);
            Assert.DoesNotContain("steps=\"777\"", data);
            Assert.Equal(24, data.Split('\n').Count(l => l.Contains("steps=\"100\"")));
            // The main screen below already shows the imported days, behind last week's overview.
            Assert.Contains("\"Last week's overview\"", device.Command("tap pageButton"));
            string main = device.Command("tap Not now");
            Assert.StartsWith("ActivityMain", main);
            Assert.Contains("labelStepsValue TextView \"400\"", main);
            Assert.Contains("labelStepsValue TextView \"2,800\"", device.Command("tap buttonPrevDay"));
        }
    }
}
