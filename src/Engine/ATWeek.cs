/*
 * Holds a week's step total and active time keyed by week number and year; the constructor just
 * copies its arguments.
 */
namespace ActivityTracker.Engine
{
    public struct ATWeek
    {
        public int steps;
        public float time;

        public int week;
        public int year;


        public ATWeek(int steps, float activeTime, int week, int year)
        {
            this.steps = steps;
            this.time = activeTime;

            this.week = week;
            this.year = year;
        }
    }
}
