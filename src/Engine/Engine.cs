/*
 * Rolls up AppState's hourly records into day, week and month lists, and separately turns a stream
 * of accelerometer events into step counts. The rollup reads AppState.Get.HoursArray, stores
 * DaysArray, and then reads DaysArray back to build WeeksArray and MonthsArray. Step detection
 * keeps rolling arrays and timing fields on the instance between calls, so one Engine should
 * receive every sensor event in order. It estimates gravity from a 50-sample mean, removes it from
 * each sample, sums the last 10 results and counts a step when that sum rises through
 * StepThreshold.
 */
using System;
using Android.Content;
using Android.Hardware;
using System.Xml.Serialization;
using System.Linq;
using static Android.Hardware.SensorManager;
using System.Collections.Generic;
using System.Globalization;

namespace ActivityTracker.Engine
{
    public class Engine
    {
        /// <summary>
        /// The threshold is compared with the sum of the last 10 vertical accelerations, not with a
        /// single sample.
        /// </summary>
        public float StepThreshold { get; set; } = 15.0f; // just a default

        /// <summary>
        /// After a pause, steps are held back until this many crossings have been seen, and then
        /// they are credited at once.
        /// </summary>
        private int minStepsRequiredToStartTracking = 3;
        private int currentRequiredStepsCount = 0;
        private bool minStepsRequirementReached = false;

        /// <summary>
        /// 250,000,000 ns is 250 ms, the smallest gap between two counted crossings, measured in
        /// SensorEvent.Timestamp nanoseconds.
        /// </summary>
        private readonly int stepDelayNs = 250000000;

        /// <summary>
        /// The 50-sample ring gives the gravity average and the 10-sample ring gives the velocity
        /// sum.
        /// </summary>
        private static int accelRingSize = 50;
        private static int veilRingSize = 10;
        private int accelRingCounter = 0;
        private float[] accelRingX = new float[accelRingSize];
        private float[] accelRingY = new float[accelRingSize];
        private float[] accelRingZ = new float[accelRingSize];
        private int velRingCounter = 0;
        private float[] velRing = new float[veilRingSize];
        private long lastStepTimeNs = 0;
        private float oldVelocityEstimate = 0;
        
        public Engine(float stepThreshold = 15.0f)
        {
            StepThreshold = stepThreshold;
        }

        public void PopulateInternalArrays()
        {
            Toolkit.Log("");

            // The code treats HoursArray as newest first: prevDate minus nextDate must be positive
            // for gaps to be filled.
            List<ATHour> hoursArray = AppState.Get.HoursArray;
            List<ATDay> daysArray = new List<ATDay>();
            List<ATWeek> weeksArray = new List<ATWeek>();
            List<ATMonth> monthsArray = new List<ATMonth>();

            DateTimeFormatInfo formatInfo = DateTimeFormatInfo.CurrentInfo;
            System.Globalization.Calendar cal = formatInfo.Calendar;

            System.DateTime todayDate = DateTime.Now;
            int today = todayDate.Day;
            int todayDow = (int)todayDate.DayOfWeek;
            int todayWeek = cal.GetWeekOfYear(todayDate, formatInfo.CalendarWeekRule, formatInfo.FirstDayOfWeek);
            int todayMonth = todayDate.Month;
            int todayYear = todayDate.Year;

            // lets fill up these values

            int trackDay = today;
            int trackDow = todayDow;
            int trackWeek = todayWeek;
            int trackMonth = todayMonth;
            int trackYear = todayYear;
            int steps = 0;
            float time = 0;

            // this writes days
            for (int i = 0; i < hoursArray.Count; i++)
            {
                ATHour hour = hoursArray[i];

                today = hour.day;
                todayDow = hour.weekday;
                todayWeek = hour.week;
                todayMonth = hour.month;
                todayYear = hour.year;

                if (today != trackDay || todayMonth != trackMonth || todayYear != trackYear)
                {
                    // A day is emitted each time day, month or year changes between consecutive
                    // hours, and the last open day is added after the loop.
                    daysArray.Add(new ATDay(steps, time, trackDay, trackDow, trackWeek, trackMonth, trackYear));

                    // lets see if there was a day skip and add empty days inbetween

                    DateTime prevDate = DateTime.Parse(string.Format("{0}-{1}-{2}", trackYear, trackMonth, trackDay));
                    DateTime nextDate = DateTime.Parse(string.Format("{0}-{1}-{2}", todayYear, todayMonth, today));
                    if (prevDate != DateTime.MinValue && nextDate != DateTime.MinValue)
                    {
                        // Example: tracked day 10, next hour on day 7 of the same month gives
                        // dayDiff 3, so days 9 and 8 are added with zero steps and time.
                        int dayDiff = prevDate.Subtract(nextDate).Days;
                        if (dayDiff > 1)
                        {
                            DateTime gapDate = prevDate;

                            for (int k = 0; k < dayDiff - 1; k++)
                            {
                                gapDate = gapDate.AddDays(-1);

                                if (gapDate != DateTime.MinValue)
                                {
                                    daysArray.Add(new ATDay(0, 0, gapDate.Day, (int)gapDate.DayOfWeek, cal.GetWeekOfYear(gapDate, formatInfo.CalendarWeekRule, formatInfo.FirstDayOfWeek), gapDate.Month, gapDate.Year));
                                }
                            }
                        }
                        else if (dayDiff < 1)
                        {
                            // A value below 1 means the next hour is dated later than the day just
                            // closed, so it is out of newest-first order.
                            Toolkit.Log(string.Format("! dayDiff < 1 for index {0}", i));
                        }
                    }

                    // reset
                    trackDay = today;
                    trackDow = todayDow;
                    trackWeek = todayWeek;
                    trackMonth = todayMonth;
                    trackYear = todayYear;
                    steps = 0;
                    time = 0;
                }

                steps += hour.steps;
                time += hour.time;
            }

            daysArray.Add(new ATDay(steps, time, trackDay, trackDow, trackWeek, trackMonth, trackYear));

            AppState.Get.DaysArray = daysArray;


            // now lets write all weeks based on the day array

            todayWeek = cal.GetWeekOfYear(todayDate, formatInfo.CalendarWeekRule, formatInfo.FirstDayOfWeek);
            todayMonth = todayDate.Month;
            todayYear = todayDate.Year;

            trackWeek = todayWeek;
            trackMonth = todayMonth;
            trackYear = todayYear;

            int weekSteps = 0;
            float weekTime = 0;
            int monthSteps = 0;
            float monthTime = 0;
            int yearSteps = 0;
            float yearTime = 0;
            // This holds the year used for a week numbered 1, and it is updated to trackYear each
            // time a week is closed.
            int firstWeekDeterminer = todayYear;

            for (int i = 0; i < AppState.Get.DaysArray.Count; i++)
            {
                ATDay day = AppState.Get.DaysArray[i];

                todayWeek = day.week;
                todayMonth = day.month;
                todayYear = day.year;


                // Weeks are split only when the week number changes, and months only when the
                // month number changes.
                if (todayWeek != trackWeek)
                {
                    int weekYear = trackYear;

                    // we want this check only once, when we are on the first week
                    if (trackWeek == 1)
                        weekYear = firstWeekDeterminer;

                    weeksArray.Add(new ATWeek(weekSteps, weekTime, trackWeek, weekYear));

                    trackWeek = todayWeek;
                    weekSteps = 0;
                    weekTime = 0;
                    firstWeekDeterminer = trackYear;
                }

                if (todayMonth != trackMonth)
                {
                    monthsArray.Add(new ATMonth(monthSteps, monthTime, trackMonth, trackYear));

                    trackMonth = todayMonth;
                    monthSteps = 0;
                    monthTime = 0;
                }

                if (todayYear != trackYear)
                {
                    trackYear = todayYear;
                    yearSteps = 0;
                }

                weekSteps += day.steps;
                weekTime += day.time;

                monthSteps += day.steps;
                monthTime += day.time;

                yearSteps += day.steps;
                yearTime += day.time;
            }

            // The last open week and month are labelled with the year of the final, oldest day.
            weeksArray.Add(new ATWeek(weekSteps, weekTime, trackWeek, todayYear));
            monthsArray.Add(new ATMonth(monthSteps, monthTime, trackMonth, todayYear));

            AppState.Get.WeeksArray = weeksArray;
            AppState.Get.MonthsArray = monthsArray;
        }

        /// <summary>
        /// Check the specified Android.Hardware.SensorEvent data for steps.
        /// </summary>
        /// <param name="e">Android.Hardware.SensorEvent data.</param>
        public int CheckAccelerometerDataForSteps(SensorEvent e)
        {
            // Returns 0 for most samples, 1 for each counted step after warm-up, and
            // minStepsRequiredToStartTracking (3) on the crossing that completes warm-up.
            int res = 0;

            long timeNs = e.Timestamp;
            float[] rawAccelValues = new float[3];
            rawAccelValues[0] = e.Values[0];
            rawAccelValues[1] = e.Values[1];
            rawAccelValues[2] = e.Values[2];

            //add the values to the ring
            accelRingCounter++;
            accelRingX[accelRingCounter % accelRingSize] = rawAccelValues[0];
            accelRingY[accelRingCounter % accelRingSize] = rawAccelValues[1];
            accelRingZ[accelRingCounter % accelRingSize] = rawAccelValues[2];

            //get the gravity vector
            float[] gravity = new float[3];
            // Unfilled slots are still zero, so dividing by min(counter, 50) gives the mean of the
            // samples seen so far.
            gravity[0] = accelRingX.Sum() / Math.Min(accelRingCounter, accelRingSize);
            gravity[1] = accelRingY.Sum() / Math.Min(accelRingCounter, accelRingSize);
            gravity[2] = accelRingZ.Sum() / Math.Min(accelRingCounter, accelRingSize);

            //normalize the gravity vector
            float magnitude = 0;
            for (int i = 0; i < gravity.Length; i++)
            {
                magnitude += gravity[i] * gravity[i];
            }
            magnitude = (float)Math.Sqrt(magnitude);
            gravity[0] /= magnitude;
            gravity[1] /= magnitude;
            gravity[2] /= magnitude;

            //vertical acceleration estimate
            float verticalAcceleration = gravity[0] * rawAccelValues[0] + gravity[1] * rawAccelValues[1] + gravity[2] * rawAccelValues[2] - magnitude;

            //vertical velocity estimate
            velRingCounter++;
            velRing[velRingCounter % veilRingSize] = verticalAcceleration;
            // Summing the last 10 vertical accelerations acts as a velocity estimate, without
            // scaling by sample time.
            float velocityEstimate = velRing.Sum();

            // we count a step when the velocity direction change from up to down,
            // and delta time from last step is more than 'stepDelayNs'
            if (velocityEstimate > StepThreshold && oldVelocityEstimate <= StepThreshold && (timeNs - lastStepTimeNs) > stepDelayNs)
            {
                // Integer milliseconds: a gap of at least 12 × 250 = 3000 ms since the last
                // crossing restarts warm-up, and this crossing then counts as its first.
                if ((timeNs - lastStepTimeNs) / 1000000 >= (12 * (stepDelayNs / 1000000)))
                {
                    minStepsRequirementReached = false;
                    currentRequiredStepsCount = 0;
                }

                if (minStepsRequirementReached)
                {
                    res = 1; //we have at least one step, so it can be 1
                }
                else
                {
                    // Crossings 1 to 3 only raise the count and return 0. The fourth sees count 3,
                    // returns 3 and ends warm-up, and later crossings return 1.
                    if (currentRequiredStepsCount >= minStepsRequiredToStartTracking)
                    {
                        minStepsRequirementReached = true;
                        res = minStepsRequiredToStartTracking; //we have the passed minimum, so lets return the minimum
                    }
                    else
                    {
                        currentRequiredStepsCount++;
                    }
                }

                // Warm-up crossings also update this time, so they obey the 250 ms spacing and the
                // 3000 ms reset.
                lastStepTimeNs = timeNs;
            }

            // The previous sum lets the next call detect a rising crossing.
            oldVelocityEstimate = velocityEstimate;

            return res;
        }
    }
}
