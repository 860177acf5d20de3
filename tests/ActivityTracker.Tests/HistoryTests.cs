/*
 * Writes a data file with a known step pattern, starts the app on its main screen and walks
 * through the hours, days, weeks and months charts. Each chart's drawn labels are compared with
 * sums worked out here from the same formula. Start writes the hours and clears the weekly
 * overview if it comes up. Line and Bars then pick the expected texts out of the screen dump that
 * each Command returns. Week and month groupings come from the current culture's calendar, so the
 * expected bars follow the locale the tests run under.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Host;

namespace ActivityTracker.Tests
{
    /// <summary>The history screens (jobs 4 to 7), reached through ActivityMain's own navigation.</summary>
    public class HistoryTests
    {
        /// <summary>
        /// Days Start writes by default: today plus 69 full days, which spans at least seven
        /// calendar weeks and three or four months.
        /// </summary>
        private const int Days = 70;
        /// <summary>
        /// Hours each past day gets; Steps rises with the hour, so 15:00 holds each past day's
        /// largest count.
        /// </summary>
        private static readonly int[] Hours = { 1, 9, 15 };

        // Today has one hour at midnight (always past); the 69 days before it three hours each.
        private static int Steps(int daysBack, int hour) { return 200 + 13 * daysBack + 7 * hour; }
        /// <summary>
        /// A day's total: today has only its midnight hour, e.g. 200; yesterday is 220 + 276 + 318
        /// = 814 steps.
        /// </summary>
        private static int DaySum(int daysBack) { return daysBack == 0 ? Steps(0, 0) : Hours.Sum(h => Steps(daysBack, h)); }

        /// <summary>
        /// Other day counts (5 or 460) give an almost empty history and one longer than each
        /// chart's first batch.
        /// </summary>
        private static Device Start(int days = Days)
        {
            // Today's midnight hour goes first and each past day's hours follow from 15 down to 1,
            // so the data file lists the newest hour first.
            var hours = new List<string> { TestDevice.Hour(DateTime.Today, Steps(0, 0), 5) };
            for (int d = 1; d < days; d++)
                foreach (int h in Hours.Reverse()) hours.Add(TestDevice.Hour(DateTime.Today.AddDays(-d).AddHours(h), Steps(d, h), 10));
            Device device = TestDevice.StartOnMain(folder => TestDevice.WriteData(folder, hours.ToArray()));
            string screen = device.Screen();
            // 14 days of data bring the weekly overview once a week.
            if (screen.StartsWith("CustomAlert")) screen = device.Command("tap Not now");
            Assert.StartsWith("ActivityMain", screen);
            return device;
        }

        /// <summary>
        /// Formats with the app's own helper, so expected labels carry the same grouping and
        /// decimals as the drawn ones.
        /// </summary>
        private static string Fmt(double n) { return Toolkit.FormatNumberByRegion(null, n); }
        /// <summary>
        /// Day labels as the charts draw them: day/month when the metric system is set, else
        /// month/day, e.g. March 7 is 7/3 or 3/7.
        /// </summary>
        private static string DayLabel(int daysBack)
        {
            DateTime d = DateTime.Today.AddDays(-daysBack);
            return AppState.Get.MetricSystem ? d.Day + "/" + d.Month : d.Month + "/" + d.Day;
        }

        /// <summary>
        /// Requiring the space after the id keeps a view whose id merely begins the same way from
        /// matching.
        /// </summary>
        private static string Line(string screen, string view) { return screen.Split('\n').First(l => l.StartsWith(view + " ")); }

        // The texts a chart drew where they can be seen: its top labels, then as many bottom labels.
        private static (List<string> top, List<string> bottom) Bars(string screen, string view)
        {
            string line = Line(screen, view);
            // Every quoted text after " drawn ", in drawing order; seven bars give 14 texts, the
            // first 7 the top labels and the last 7 the bottom ones.
            List<string> all = Regex.Matches(line.Substring(line.IndexOf(" drawn ")), "\"([^\"]*)\"").Select(m => m.Groups[1].Value).ToList();
            return (all.Take(all.Count / 2).ToList(), all.Skip(all.Count / 2).ToList());
        }

        /// <summary>
        /// Where a week begins and how weeks are numbered depend on the current culture's calendar,
        /// week rule and first weekday.
        /// </summary>
        private static int WeekOf(DateTime d)
        {
            DateTimeFormatInfo f = DateTimeFormatInfo.CurrentInfo;
            return f.Calendar.GetWeekOfYear(d, f.CalendarWeekRule, f.FirstDayOfWeek);
        }

        // The days back of each calendar week, newest week first.
        private static List<List<int>> Weeks()
        {
            var weeks = new List<List<int>>();
            for (int d = 0; d < Days; d++)
            {
                // A new list begins at today and wherever day d lies in another week than day d -
                // 1. Within a list days back rise, so w[0] is the week's newest day and w.Last()
                // its first. E.g. on a Wednesday with Sunday-first weeks, the first list is 0, 1,
                // 2, 3.
                if (d == 0 || WeekOf(DateTime.Today.AddDays(-d)) != WeekOf(DateTime.Today.AddDays(1 - d))) weeks.Add(new List<int>());
                weeks.Last().Add(d);
            }
            return weeks;
        }

        [Fact]
        public void WheelTapOpensHoursOfTheDayWithBestHourAndCloseReturnsTheDay()
        {
            Device device = Start();
            // The daily goal is a seventh of the weekly target; with 21,000 that is 3,000, so
            // integer division makes today's 200 steps 6% and yesterday's 814 steps 27%.
            int daily = AppState.Get.TargetWeeklySteps / 7;
            string hours = device.Command("tap customWheel");
            Assert.StartsWith("ActivityHours", hours);
            Assert.Contains("LabelGoalProgress TextView \"Today\"", hours);
            Assert.Contains("LabelProgress TextView \"" + DaySum(0) * 100 / daily + "%\"", hours);

            hours = device.Command("tap imgBtnPrevDay");
            Assert.Contains("LabelGoalProgress TextView \"Yesterday\"", hours);
            Assert.Contains("LabelProgress TextView \"" + DaySum(1) * 100 / daily + "%\"", hours);
            // The star marks the best hour, 15:00 on every past day, in 24-hour or 12-hour form as
            // the setting says.
            Assert.Contains("LabelInformationType TextView \"★ " + (AppState.Get.TimeFormat24 ? "15:00" : Toolkit.TimeConverter(15)) + "\"", hours);
            // The hours chart draws the 15:00 count, 318 yesterday, as its first text.
            Assert.StartsWith("hoursView CustomHours drawn \"" + Fmt(Steps(1, 15)) + "\"", Line(hours, "hoursView"));
            Assert.Contains("LabelGoalProgress TextView \"Today\"", device.Command("tap imgBtnNextDay"));

            device.Command("tap imgBtnPrevDay");
            // Closing the hours screen returns to the main screen on the day it showed, not on
            // today.
            string main = device.Command("tap ExitSDDR");
            Assert.StartsWith("ActivityMain", main);
            Assert.Contains("labelCurrentDay TextView \"yesterday\"", main);
            Assert.Contains("labelStepsValue TextView \"" + Fmt(DaySum(1)) + "\"", main);

            device.Command("tap customWheel");
            // From the hours screen the daily button opens the days chart with today as its
            // rightmost bar.
            string days = device.Command("tap DailyButton");
            Assert.StartsWith("ActivityDays", days);
            Assert.Equal(DayLabel(0), Bars(days, "customCastles").bottom.Last());
        }

        [Fact]
        public void WeekCirclesOpenDaysWhoseTapCyclesTheValuesAndLongPressOpensThatDaysHours()
        {
            Device device = Start();
            string days = device.Command("tap customCircles");
            Assert.StartsWith("ActivityDays", days);
            // This week's steps run from today back to the last Sunday, as DayOfWeek counts Sunday
            // as 0; on a Wednesday that is days 0 to 3.
            int week = Enumerable.Range(0, (int)DateTime.Now.DayOfWeek + 1).Sum(DaySum);
            // Weekly progress is rounded to the nearest percent, whereas the hours screen's daily
            // percent is truncated.
            Assert.Contains("labelProgress TextView \"" + (int)Math.Round((float)week * 100 / AppState.Get.TargetWeeklySteps) + "%\"", days);
            // Seven bars, from six days back on the left to today on the right.
            int[] shown = Enumerable.Range(0, 7).Reverse().ToArray();
            var bars = Bars(days, "customCastles");
            Assert.Equal(shown.Select(d => Fmt(DaySum(d))), bars.top);
            Assert.Equal(shown.Select(DayLabel), bars.bottom);

            // Each tap moves header and bars together: steps, distance, calories, steps.
            days = device.Command("tap customCastles");
            Assert.Contains("labelInformationType TextView \"Distance\"", days);
            // Distance is shown to one decimal and calories as whole numbers, both from the app's
            // own conversions of each day's sum.
            Assert.Equal(shown.Select(d => Fmt((float)Math.Round(Toolkit.DistanceFromSteps(DaySum(d)), 1))), Bars(days, "customCastles").top);
            days = device.Command("tap customCastles");
            Assert.Contains("labelInformationType TextView \"Calories\"", days);
            Assert.Equal(shown.Select(d => Fmt((int)Math.Round(Toolkit.CaloriesFromSteps(DaySum(d))))), Bars(days, "customCastles").top);
            days = device.Command("tap customCastles");
            Assert.Contains("labelInformationType TextView \"Steps\"", days);
            // The fourth tap is back on steps, with the same labels as the first.
            Assert.Equal(bars.top, Bars(days, "customCastles").top);

            // The second bar from the right is yesterday.
            string hours = device.Command("longpress customCastles 850 300");
            Assert.StartsWith("ActivityHours", hours);
            Assert.Contains("LabelGoalProgress TextView \"Yesterday\"", hours);
            // Back leads to the main screen set to the pressed day.
            string main = device.Command("back");
            Assert.StartsWith("ActivityMain", main);
            Assert.Contains("labelStepsValue TextView \"" + Fmt(DaySum(1)) + "\"", main);
        }

        [Fact]
        public void ProgressLabelOpensWeeksThenMonthsWithTheirSumsAndLongPressOpensTheirDays()
        {
            Device device = Start();
            device.Command("tap customCircles");
            string weeks = device.Command("tap labelProgress");
            Assert.StartsWith("ActivityWeeks", weeks);
            List<List<int>> calendarWeeks = Weeks();
            var bars = Bars(weeks, "castle");
            // Seven week bars: i = 0 is the seventh calendar week back and i = 6 is this week.
            Assert.Equal(7, bars.top.Count);
            for (int i = 0; i < 7; i++)
            {
                List<int> w = calendarWeeks[6 - i];
                Assert.Equal(Fmt(w.Sum(DaySum)), bars.top[i]);
                // Each bottom label starts with the week number of the week's newest day, followed
                // by a slash.
                Assert.StartsWith(WeekOf(DateTime.Today.AddDays(-w[0])) + "/", bars.bottom[i]);
            }

            // A long press on last week opens the days with that week's first day on the left.
            string days = device.Command("longpress castle 850 300");
            Assert.StartsWith("ActivityDays", days);
            // That week's first day is the oldest day back in its list, hence Last().
            Assert.Equal(DayLabel(calendarWeeks[1].Last()), Bars(days, "customCastles").bottom[0]);
            // Close on the days chart returns to the main screen.
            Assert.StartsWith("ActivityMain", device.Command("tap buttonClose"));

            device.Command("tap customCircles");
            device.Command("tap labelProgress");
            string months = device.Command("tap labelProgressTitle");
            Assert.StartsWith("ActivityMonths", months);
            // Days back ascend, so the groups come newest month first; Reverse puts the oldest on
            // the left, as the chart draws them.
            var monthly = Enumerable.Range(0, Days).GroupBy(d => DateTime.Today.AddDays(-d).Month + "/" + DateTime.Today.AddDays(-d).Year).Reverse().ToList();
            bars = Bars(months, "CustomCastles");
            Assert.Equal(monthly.Select(m => m.Key), bars.bottom);
            // Month tops are thousands of steps to one decimal followed by K, e.g. 24,600 steps
            // read 24.6K.
            Assert.Equal(monthly.Select(m => Math.Round(m.Sum(DaySum) / 1000.0, 1) + "K"), bars.top);

            // Fewer months than fill the screen: the bars start on the left; the one before last is last month.
            days = device.Command("longpress CustomCastles " + ((monthly.Count - 2) * 158 + 60) + " 300");
            Assert.StartsWith("ActivityDays", days);
            // The press lands 60 px into a bar at 158 px per bar, e.g. x = 218 for the middle of
            // three. The days chart then opens with that month's oldest day back, the first of
            // last month, on its left.
            Assert.Equal(DayLabel(monthly[monthly.Count - 2].Max()), Bars(days, "customCastles").bottom[0]);
            Assert.StartsWith("ActivityMain", device.Command("back"));
        }

        [Fact]
        public void ALongPressWhereNoBarIsDoesNothing()
        {
            // A new user: fewer days, weeks and months than the charts show, so their right part is empty.
            Device device = Start(5);
            device.Command("tap customCircles");
            // A press to the right of the last bar leaves each chart on its own screen.
            Assert.StartsWith("ActivityDays", device.Command("longpress customCastles 1000 300"));
            device.Command("tap labelProgress");
            Assert.StartsWith("ActivityWeeks", device.Command("longpress castle 1000 300"));
            device.Command("tap labelProgressTitle");
            Assert.StartsWith("ActivityMonths", device.Command("longpress CustomCastles 1000 300"));
        }

        [Fact]
        public void DraggingEachChartToItsLeftEndLoadsTheOlderBarsOnSteps()
        {
            // More days, weeks and months than each chart's first batch of 14.
            Device device = Start(460);
            device.Command("tap customCircles");
            // The first batch holds 14 days; the 15th comes only once the left end is reached.
            string days = "";
            // Each drag returns a fresh dump; the loop stops once the label of 14 days back is
            // drawn and gives up after six drags.
            for (int i = 0; i < 6 && !days.Contains("\"" + DayLabel(14) + "\""); i++)
                days = device.Command("swipe customCastles right");
            var bars = Bars(days, "customCastles");
            int at = bars.bottom.IndexOf(DayLabel(14));
            Assert.True(at >= 0, days);
            // The loaded bar must carry that day's own sum: 3 × 382 + 7 × 25 = 1,321 steps.
            Assert.Equal(Fmt(DaySum(14)), bars.top[at]);

            // Weeks and months shown as distance are rebuilt on steps, and their header follows.
            foreach (var (open, chart, header) in new[] { ("labelProgress", "castle", "labelInformationType"), ("labelProgressTitle", "CustomCastles", "LabelInformationType") })
            {
                // The first pass taps labelProgress on the days chart to open weeks, and the
                // second taps labelProgressTitle on weeks to open months. Each chart is tapped off
                // steps before its eight drags.
                device.Command("tap " + open);
                Assert.DoesNotContain(header + " TextView \"Steps\"", device.Command("tap " + chart));
                string screen = "";
                for (int i = 0; i < 8; i++) screen = device.Command("swipe " + chart + " right");
                // Once older bars load, both the chart and its header are back on steps.
                Assert.Contains(header + " TextView \"Steps\"", screen);
            }
        }
    }
}
