/*
 * Holds a month's step total and active time keyed by month and year; the constructor just copies
 * its arguments into the fields.
 */
namespace ActivityTracker.Engine
{
    public struct ATMonth
    {
        public int steps;
        public float time;

        public int month;
        public int year;

        public ATMonth(int steps, float activeTime, int month, int year)
        {
            this.steps = steps;
            this.time = activeTime;

            this.month = month;
            this.year = year;
        }

    }
}
