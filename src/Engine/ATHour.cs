/*
 * Holds one hour's steps, floors and active time with its calendar position;
 * DataIO.LoadDataFromFile builds one per hour element and WriteDataToFile writes them back.
 */
namespace ActivityTracker.Engine
{
    public struct ATHour
    {
        public int steps;
        public int floors;
        public float time;

        public int hour;
        public int day;
        /// <summary>
        /// The loader fills this from DayOfWeek, so Sunday is 0.
        /// </summary>
        public int weekday;
        public int week;
        public int month;
        public int year;


        public ATHour(int steps, int floors, float activeTime,
            int hour, int day, int weekday, int week, int month, int year)
        {
            this.steps = steps;
            this.floors = floors;
            this.time = activeTime;

            this.hour = hour;
            this.day = day;
            this.weekday = weekday;
            this.week = week;
            this.month = month;
            this.year = year;
        }
    }
}
