/*
 * Holds one day's step total and active time with the calendar fields that place it; the
 * constructor copies each argument into its field, with activeTime landing in time.
 */
namespace ActivityTracker.Engine
{
    public struct ATDay
    {
        public int steps;
        public float time;

        public int day;
        public int weekday;
        public int week;
        public int month;
        public int year;


        public ATDay(int steps, float activeTime,
            int day, int weekday, int week, int month, int year)
        {
            this.steps = steps;
            this.time = activeTime;

            this.day = day;
            this.weekday = weekday;
            this.week = week;
            this.month = month;
            this.year = year;
        }
    }
}
