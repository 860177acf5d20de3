using System;
using System.Globalization;
using System.Linq;
using ActivityTracker.Engine;

namespace ActivityTracker.Tests
{
    public class DataTests
    {
        [Fact]
        public void LoadedHoursGiveDayWeekAndMonthTotals()
        {
            DateTime now = DateTime.Now.Date.AddHours(DateTime.Now.Hour);
            var hours = new[]
            {
                (time: now, steps: 120), (time: now.AddHours(-1), steps: 80),
                (time: now.AddDays(-1), steps: 300), (time: now.AddDays(-3), steps: 40),
                (time: now.AddDays(-40), steps: 1000),
            };
            TestDevice.Boot(folder => TestDevice.WriteData(folder, hours.Select(h => TestDevice.Hour(h.time, h.steps)).ToArray()));

            Assert.True(new DataIO().LoadDataFromFile());
            new ActivityTracker.Engine.Engine().PopulateInternalArrays();

            var state = AppState.Get;
            int Sum(Func<DateTime, bool> match) => hours.Where(h => match(h.time)).Sum(h => h.steps);
            Assert.Equal(Sum(t => t.Date == now.Date), state.DaysArray[0].steps);
            Assert.Equal(Sum(t => t.Date == now.Date.AddDays(-1)), state.DaysArray[1].steps);
            Assert.Equal(0, state.DaysArray[2].steps);
            Assert.Equal(41, state.DaysArray.Count);

            var fi = DateTimeFormatInfo.CurrentInfo;
            int Week(DateTime t) => fi.Calendar.GetWeekOfYear(t, fi.CalendarWeekRule, fi.FirstDayOfWeek);
            Assert.Equal(Sum(t => Week(t) == Week(now) && t.Year == now.Year), state.WeeksArray[0].steps);
            Assert.Equal(Sum(t => t.Month == now.Month && t.Year == now.Year), state.MonthsArray[0].steps);
            Assert.Equal(hours.Sum(h => h.steps), state.MonthsArray.Sum(m => m.steps));
        }
    }
}
