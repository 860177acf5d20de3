namespace ActivityTracker.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using ActivityTracker.Business;
    using ActivityTracker.Interface;
    using Android.App;
    using Android.Appwidget;
    using Android.Content;
    using Android.Gms.Location;
    using Android.Gms.Tasks;
    using Android.Hardware;
    using Android.OS;
    using Android.Runtime;
    using Java.Lang;
    using AlarmType = Android.App.AlarmType;
    using PendingIntent = Android.App.PendingIntent;

    /// <summary>
    /// Motion service.
    /// </summary>
    [Service(Enabled = true, Name = "com.zenmezo.ActivityTracker.MotionService")]
    [IntentFilter(new[] { "com.xamarin.MotionService" })]
    public class MotionService : Service, System.ComponentModel.INotifyPropertyChanged, ISensorEventListener
    {
        /// <summary>
        /// Motion service broadcast center.
        /// </summary>
        private BroadcastCenter broadcastCenter;

        /// <summary>
        /// Sensor manager.
        /// </summary>
        private SensorManager sensorManager;

        /// <summary>
        /// Motion service binder.
        /// </summary>
        private MotionServiceBinder binder;

        /// <summary>
        /// Alarm manager.
        /// </summary>
        private AlarmManager alarmManager;

        /// <summary>
        /// Engine.
        /// </summary>
        private Engine engine;

        /// <summary>
        /// Notifications.
        /// </summary>
        private Notifications notifications;

        /// <summary>
        /// Is the service running.
        /// </summary>
        private bool isRunning;

        /// <summary>
        /// Step threshold. Minimum step energy required to register a step.
        /// </summary>
        private float stepThreshold = 15f;

        /// <summary>
        /// Accelerometer events interval.
        /// </summary>
        private SensorDelay sensorDelay = SensorDelay.Normal;

        /// <summary>
        /// Is stopwatch enabled.
        /// </summary>
        private bool stopWatchEnabled;

        /// <summary>
        /// Stopwatch datetime.
        /// </summary>
        private DateTime stopWatchDateTime;

        /// <summary>
        /// Base step count.
        /// </summary>
        private static int baseStepCount = -1;

        /// <summary>
        /// On Service create callback.
        /// </summary>
        public override void OnCreate()
        {
            Toolkit.Log("MotionService");
            base.OnCreate();

            //// Populate AppState variables from Data.xml
            DataIO data = new DataIO();
            data.LoadDataFromFile();

            // Recovering the last hour must happen before the new-day check, or the blank hour for
            // today would be inserted ahead of the recovered record and today's totals would be
            // wrong.
            this.CheckRegistryForStepData();
            this.CheckIfNewDay();

            //// Init engine
            this.engine = new Engine(15f);
            // Internal arrays are rebuilt after the hour list is corrected, so day summaries
            // include the recovered and blank hours.
            this.engine.PopulateInternalArrays();
            AppState.Get.DataFromStorageLoaded = true;

            // Today's totals are recomputed from the stored hours, because values loaded from file
            // can be out of date after a restart.
            this.CalculateTodayStepsAndTime();

            this.SendBroadcast(new Intent("RefreshInterface"));

            //// Init notifications
            this.notifications = new Notifications(this);
            this.alarmManager = (AlarmManager)this.GetSystemService(Context.AlarmService);

            // isRunning is false on a fresh instance, so this block runs once per creation; it is
            // set to true only after scheduling and widget refresh.
            if (!this.isRunning)
            {
                this.RegisterListeners();
                // DaysArray[1] is taken as the previous day, next to today at index 0; with fewer
                // than two days the comparison value is 0.
                int previousSteps = (AppState.Get.DaysArray.Count > 1) ? AppState.Get.DaysArray[1].steps : 0;
                if (this.notifications.Create(this.isRunning, AppState.Get.TodayStepsCount, previousSteps, NotificationTypes.Ongoing, GoalReachedTypes.GoalReached))
                {
                    // Running in the foreground with an ongoing notification keeps the system from
                    // stopping the service while counting.
                    this.StartForeground(this.notifications.OngoingNotificationId, this.notifications.CurrentNotification);
                }
            }

            //// Create midnight notification
            this.CreateMidnightNotification();

            //// Create daily notification
            if (AppState.Get.AppNotifications)
            {
                this.CreateDailyNotification();
            }

            //// Create weekly notification
            if (AppState.Get.WeeklyOverviewNotification)
            {
                this.CreateWeeklyNotification();
            }

            //// Update widget
            this.UpdateWidget();

            this.isRunning = true;

            //// Broadcast center
            this.broadcastCenter = new BroadcastCenter();
            this.RegisterReceiver(this.broadcastCenter, new IntentFilter("UpdateUserActivityType"));
            this.RegisterReceiver(this.broadcastCenter, new IntentFilter("DailyNotificationsAlarm"));
            this.RegisterReceiver(this.broadcastCenter, new IntentFilter("MidnightNotificationsAlarm"));
            this.RegisterReceiver(this.broadcastCenter, new IntentFilter("WeeklyNotificationAlarm"));

            this.broadcastCenter.UserActivityTypeChanged += (sender, e) =>
            {
                var args = (Toolkit.CustomEventArgs)e;
                // OnFoot and Still are the walking and standing-still values sent by
                // ServiceActivityRecognition.
                int detectedActivityType = (int)args.Data[0];

                //// Start stopwatch
                if (detectedActivityType == DetectedActivity.OnFoot)
                {
                    this.StartStopwatch();
                    return;
                }

                //// User stopped walking or running, stop the stopwatch
                if (detectedActivityType == DetectedActivity.Still)
                {
                    this.StopStopwatch();
                }
            };

            this.broadcastCenter.DailyNotificationReceived += (sender, e) =>
            {
                this.CreateDailyNotification(true);
            };

            this.broadcastCenter.MidnightNotificationReceived += (sender, e) =>
            {
                //// Switch history
                this.CreateMidnightNotification();
            };

            this.broadcastCenter.WeeklyNotificationReceived += (sender, e) =>
            {
                this.CreateWeeklyNotification(true);
            };
        }

        /// <summary>
        /// On Service start command callback.
        /// </summary>
        /// <param name="intent">Intent.</param>
        /// <param name="flags">Flags.</param>
        /// <param name="startId">Start ID.</param>
        /// <returns>Return comand result.</returns>
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            base.OnStartCommand(intent, flags, startId);
            // Sticky makes the system restart the service after it is killed, which runs OnCreate
            // again and reloads the data from file.
            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// On Service destroy callback.
        /// </summary>
        public override void OnDestroy()
        {
            Toolkit.Log(string.Empty);
            var data = new DataIO();
            // Data is saved before the listeners are removed so the last counted steps are kept.
            data.WriteDataToFile(AppState.Get.XMLLock, false);

            this.UnregisterListeners();
            this.UnregisterReceiver(this.broadcastCenter);
            this.isRunning = false;
            this.SendBroadcast(new Intent("com.xamarin.MotionService"));
            base.OnDestroy();
        }

        /// <summary>
        /// On Service bound callback.
        /// </summary>
        /// <param name="intent">Intent.</param>
        /// <returns>Return binder.</returns>
        public override IBinder OnBind(Intent intent)
        {
            Toolkit.Log(string.Empty);
            this.binder = new MotionServiceBinder(this);
            return this.binder;
        }

        /// <summary>
        /// Check steps data from AppState variables for new step records.
        /// </summary>
        private void CheckRegistryForStepData()
        {
            if (AppState.Get.HoursArray.Count == 0)
            {
                return;
            }

            try
            {
                // CurrentHourDate is parsed with the current culture; a parse failure is caught
                // below and the stored hours are left unchanged.
                var savedHourDate = DateTime.Parse(AppState.Get.CurrentHourDate);
                ATHour previousHour = AppState.Get.HoursArray[0];
                // Minutes and seconds are copied from the saved date so the comparison is only on
                // year, month, day and hour.
                var storedHourDate = new DateTime(previousHour.year, previousHour.month, previousHour.day, previousHour.hour, savedHourDate.Minute, savedHourDate.Second);

                //// Different hour, add new record
                if (DateTime.Compare(storedHourDate, savedHourDate) < 0)
                {
                    DateTimeFormatInfo dateInfo = DateTimeFormatInfo.CurrentInfo;
                    int weekOfYear = dateInfo.Calendar.GetWeekOfYear(savedHourDate, dateInfo.CalendarWeekRule, dateInfo.FirstDayOfWeek);

                    var newHourRecord = new ATHour(
                        AppState.Get.CurrentHourStepsCount,
                        0,
                        AppState.Get.CurrentHourActiveTime,
                        savedHourDate.Hour,
                        savedHourDate.Day,
                        (int)savedHourDate.DayOfWeek,
                        weekOfYear,
                        savedHourDate.Month,
                        savedHourDate.Year);

                    AppState.Get.HoursArray.Insert(0, newHourRecord);

                    previousHour = AppState.Get.HoursArray[0];
                }

                //// Same hour, check steps count
                if (previousHour.hour == savedHourDate.Hour && previousHour.day == savedHourDate.Day && previousHour.month == savedHourDate.Month && previousHour.year == savedHourDate.Year)
                {
                    // Only a larger saved count replaces the stored record, so the record never
                    // loses steps it already holds.
                    if (previousHour.steps < AppState.Get.CurrentHourStepsCount)
                    {
                        previousHour.steps = AppState.Get.CurrentHourStepsCount;
                        previousHour.time = AppState.Get.CurrentHourActiveTime;
                        AppState.Get.HoursArray[0] = previousHour;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Toolkit.Log(string.Format("MotionService.CheckRegistryForStepData. Exception raised: {0}", ex));
            }
        }

        /// <summary>
        /// Check if today date is different from the one on the last stored record. If so, add new blank hour.
        /// </summary>
        private void CheckIfNewDay()
        {
            // Both dates use the same zero-padded year-month-day form, so string equality means
            // the same calendar day.
            string todayDate = string.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString("D2"));
            Toolkit.Log("todayDate: " + todayDate);
            if (AppState.Get.HoursArray.Count == 0)
            {
                Toolkit.Log("App is a new install, no records in Data.xml");
                return;
            }

            ATHour lastHour = AppState.Get.HoursArray[0];
            string lastHourDate = string.Format("{0}-{1}-{2}", lastHour.year, lastHour.month.ToString("D2"), lastHour.day.ToString("D2"));
            Toolkit.Log("lastHourDate: " + lastHourDate);

            // A blank hour for today keeps HoursArray[0] on today, so today's totals start at zero
            // and the midnight handler returns early.
            if (todayDate != lastHourDate)
            {
                Toolkit.Log("Add a new blank hour");
                DateTimeFormatInfo dateInfo = DateTimeFormatInfo.CurrentInfo;
                int weekOfYear = dateInfo.Calendar.GetWeekOfYear(DateTime.Now, dateInfo.CalendarWeekRule, dateInfo.FirstDayOfWeek);

                var newHourRecord = new ATHour(
                    0,
                    0,
                    0,
                    DateTime.Now.Hour,
                    DateTime.Now.Day,
                    (int)DateTime.Now.DayOfWeek,
                    weekOfYear,
                    DateTime.Now.Month,
                    DateTime.Now.Year);

                AppState.Get.HoursArray.Insert(0, newHourRecord);
            }
        }

        /// <summary>
        /// Register step counter and barometer listeners.
        /// </summary>
        /// <param name="forceAccelerometer">True or false.</param>
        private void RegisterListeners(bool forceAccelerometer = false)
        {
            Toolkit.Log(string.Empty);

            //// Get the sensor manager
            this.sensorManager = (SensorManager)this.GetSystemService(SensorService);

            //// Step counter sensor
            Sensor stepCounterSensor = this.sensorManager.GetDefaultSensor(SensorType.StepCounter);
            Sensor accelerometerSensor = this.sensorManager.GetDefaultSensor(SensorType.Accelerometer);
            Sensor barometerSensor = this.sensorManager.GetDefaultSensor(SensorType.Pressure);

            //// Step Counter available
            if (stepCounterSensor != null)
            {
                AppState.Get.IsStepCounterAvailable = true;
            }
            else
            {
                AppState.Get.IsStepCounterAvailable = false;
            }

            //// Set values for AccelerometerSensitivity
            switch (AppState.Get.AccelerometerSensitivity)
            {
                case 1: //// Lowest
                    this.sensorDelay = SensorDelay.Normal;
                    this.stepThreshold = 19f;
                    break;

                case 2: //// Low
                    this.sensorDelay = SensorDelay.Normal;
                    this.stepThreshold = 16f;
                    break;

                case 3: //// Medium
                    this.sensorDelay = SensorDelay.Normal;
                    this.stepThreshold = 13f;
                    break;

                case 4: //// High
                    this.sensorDelay = SensorDelay.Game;
                    this.stepThreshold = 10f;
                    break;

                case 5: //// Highest
                    this.sensorDelay = SensorDelay.Fastest;
                    this.stepThreshold = 6f;
                    break;

                default:
                    this.sensorDelay = SensorDelay.Normal;
                    this.stepThreshold = 13f;
                    break;
            }

            this.engine.StepThreshold = this.stepThreshold;

            //// Prefer Step Counter over Accelerometer
            if (stepCounterSensor != null && forceAccelerometer == false)
            {
                // The step counter uses a normal rate regardless of sensitivity; only the
                // accelerometer path uses the chosen delay and threshold.
                this.sensorManager.RegisterListener(this, stepCounterSensor, SensorDelay.Normal);
                Toolkit.Log("Sensor listener registered of type: " + SensorType.StepCounter.ToString());
            }
            else
            {
                // Clearing the reference when the accelerometer is forced makes the accelerometer
                // branch below register instead.
                stepCounterSensor = null;
                Toolkit.Log("Step counter sensor not found!");
            }

            //// Accelerometer sensor
            if (accelerometerSensor != null && stepCounterSensor == null)
            {
                this.sensorManager.RegisterListener(this, accelerometerSensor, this.sensorDelay);
            }

            //// Barometer
            if (barometerSensor != null)
            {
                AppState.Get.IsBarometerAvailable = true;
                this.sensorManager.RegisterListener(this, barometerSensor, SensorDelay.Normal);
                Toolkit.Log("Sensor listener registered of type: " + SensorType.Pressure.ToString());
            }
            else
            {
                AppState.Get.IsBarometerAvailable = false;
                Toolkit.Log("Barometer sensor not found!");
            }
        }

        /// <summary>
        /// Unregister listeners.
        /// </summary>
        private void UnregisterListeners()
        {
            this.sensorManager.UnregisterListener(this);
            Toolkit.Log(string.Empty);
        }

        /// <summary>
        /// Reset step counter and barometer listeners.
        /// </summary>
        public void ResetSensorListeners()
        {
            this.UnregisterListeners();
            this.RegisterListeners();
        }

        /// <summary>
        /// Reset alarm notifications.
        /// </summary>
        public void ResetAlarmNotifications()
        {
            this.CreateDailyNotification();
            this.CreateWeeklyNotification();
        }

        /// <summary>
        /// Reset the ongoing notification.
        /// </summary>
        public void ResetOngoingNotification()
        {
            int previousSteps = (AppState.Get.DaysArray.Count > 1) ? AppState.Get.DaysArray[1].steps : 0;
            this.notifications.Create(this.isRunning, AppState.Get.TodayStepsCount, previousSteps, NotificationTypes.Ongoing, GoalReachedTypes.GoalReached);
        }

        /// <summary>
        /// Schedule midnight notification.
        /// </summary>
        public void CreateMidnightNotification()
        {
            //// Schedule midnight notification
            var intentMidnight = new Intent("MidnightNotificationsAlarm");
            // The same request code and action give the same PendingIntent each time, so
            // cancelling it removes the previous midnight alarm before a new one is set.
            PendingIntent pendingIntentMidnight = PendingIntent.GetBroadcast(this, 0, intentMidnight, PendingIntentFlags.UpdateCurrent);
            this.alarmManager.Cancel(pendingIntentMidnight);

            // The next midnight in local time is converted to UTC milliseconds, which is what an
            // RTC alarm expects.
            DateTime midnightTime = DateTime.Today.AddDays(1);
            long midnightTimeMilliseconds = new DateTimeOffset(midnightTime.ToUniversalTime()).ToUnixTimeMilliseconds();

            //// SetExactAndAllowWhileIdle creates an alarm that is allowed to execute even when the system is in low-power idle (a.k.a. doze) modes but this mode requires API 23
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                // The exact alarm fires once; the midnight handler calls this method again to set
                // the next one.
                this.alarmManager.SetExactAndAllowWhileIdle(AlarmType.Rtc, midnightTimeMilliseconds, pendingIntentMidnight);
            }
            else
            {
                // Before API 23 a repeating inexact alarm is used, firing roughly hourly after
                // midnight; each firing reruns this method, which returns early once today's hour
                // exists.
                this.alarmManager.SetInexactRepeating(AlarmType.Rtc, midnightTimeMilliseconds, 3600 * 1000, pendingIntentMidnight);
            }

            if (AppState.Get.HoursArray.Count == 0)
            {
                return;
            }

            ATHour firstHour = AppState.Get.HoursArray[0];
            int hourDay = firstHour.day;

            //// User opened the app between intervals, hour has been updated so use that one
            if (hourDay == DateTime.Now.Day)
            {
                return;
            }

            //// First hour is from yesterday, add a new hour for today
            this.AddNewHourRecord(0);
            this.engine.PopulateInternalArrays();

            this.SendBroadcast(new Intent("RefreshInterface"));

            //// Update widget
            this.UpdateWidget();

            int previousSteps = (AppState.Get.DaysArray.Count > 1) ? AppState.Get.DaysArray[1].steps : 0;
            this.notifications.Create(this.isRunning, AppState.Get.TodayStepsCount, previousSteps, NotificationTypes.Ongoing, GoalReachedTypes.GoalReached);
        }

        /// <summary>
        /// Schedule daily notification.
        /// </summary>
        /// <param name="showNotification">Show the daily notification now.</param>
        public void CreateDailyNotification(bool showNotification = false)
        {
            //// Check if we need to create a new alarm notification
            var intentDaily = new Intent("DailyNotificationsAlarm");
            PendingIntent pendingIntentDaily = PendingIntent.GetBroadcast(this, 0, intentDaily, PendingIntentFlags.UpdateCurrent);
            this.alarmManager.Cancel(pendingIntentDaily);

            if (AppState.Get.AppNotifications == false)
            {
                return;
            }

            //// At 8 pm
            TimeSpan dailyTimeSpan = DateTime.Today.AddHours(20).Subtract(DateTime.Now);

            /*
              * How to create a 24 hour alarm notification:
              *
              * 1. Cancel old intent (done above)
              * 2. Calculate the amount of seconds to add to the current time and store it in 'secondsLater'
              * 3. If the 'secondsLater' result is less than 0, we add +1 day and do step 2 again to get the 'secondsLater' amount
              * 4. Get the current time, add 'secondsLater' and store that number in 'dateTime'
              * 5. Convert 'dateTime' to unix time in milliseconds. This format is used by the 'alarmManager'
              * 6. Use the 'alarmManager' object to create the intent and specify the Android wake-up value, the 'dateTime' time and the pending intent object
              * https://stackoverflow.com/questions/6700214/android-alarm-clock-daylight-savings-time-issure
            */

            int secondsLater = (int)dailyTimeSpan.TotalSeconds;
            if (secondsLater < 0)
            {
                secondsLater = (int)(DateTime.Today.AddDays(1).AddHours(20).Subtract(DateTime.Now).TotalSeconds);
            }

            //// Slightly complicated, need to add minutes and seconds to current time
            DateTime dateTime = DateTime.Now.AddSeconds(secondsLater);

            //// Convert C# DateTime to milliseconds for use with the Android CalendarAlarm
            long timeInMilliseconds = new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeMilliseconds();

            //// Create repeating alarm
            this.alarmManager.SetInexactRepeating(AlarmType.Rtc, timeInMilliseconds, 3600 * 1000, pendingIntentDaily);

            if (showNotification)
            {
                this.notifications.Create(this.isRunning, 0, 0, NotificationTypes.Daily, GoalReachedTypes.GoalReached);
            }
        }

        /// <summary>
        /// Schedule weekly notification.
        /// </summary>
        /// <param name="showNotification">Show the weekly notification now.</param>
        public void CreateWeeklyNotification(bool showNotification = false)
        {
            var intentWeekly = new Intent("WeeklyNotificationAlarm");
            PendingIntent pendingIntentWeekly = PendingIntent.GetBroadcast(this, 0, intentWeekly, PendingIntentFlags.UpdateCurrent);
            this.alarmManager.Cancel(pendingIntentWeekly);

            if (AppState.Get.WeeklyOverviewNotification == false)
            {
                return;
            }

            //// First day of week and time 10 am
            System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            DayOfWeek firstDay = ci.DateTimeFormat.FirstDayOfWeek;
            // Example: Monday as first day and today Thursday gives (1 - 4 + 7) % 7 = 4 days.
            int daysToFirstDay = ((int)firstDay - (int)DateTime.Today.DayOfWeek + 7) % 7;
            // On the first day of the week at or after 10:00 the alarm moves a full week ahead
            // instead of firing now.
            daysToFirstDay = (daysToFirstDay == 0 && DateTime.Now.Hour >= 10) ? 7 : daysToFirstDay;
            TimeSpan weeklyTimeSpan = DateTime.Today.AddDays(daysToFirstDay).AddHours(10).Subtract(DateTime.Now);

            int secondsLater = (int)weeklyTimeSpan.TotalSeconds;
            DateTime dateTime = DateTime.Now.AddSeconds(secondsLater);
            long timeInMilliseconds = new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeMilliseconds();
            // The hourly repeat is replaced on each firing, because the handler calls this method
            // again.
            this.alarmManager.SetInexactRepeating(AlarmType.Rtc, timeInMilliseconds, 3600 * 1000, pendingIntentWeekly);

            if (showNotification)
            {
                this.notifications.Create(this.isRunning, 0, 0, NotificationTypes.Weekly, GoalReachedTypes.GoalReached);
            }
        }

        /// <summary>
        /// Notify the home screen widgets to update themselves.
        /// </summary>
        public void UpdateWidget()
        {
            //// Complex Widget
            int[] idComplex = AppWidgetManager.GetInstance(this.Application).GetAppWidgetIds(new ComponentName(this.Application, Class.FromType(typeof(WidgetComplex))));
            var intentComplex = new Intent(this, typeof(WidgetComplex));
            intentComplex.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            // Widgets read the id list from the standard appWidgetIds extra; an empty array is
            // sent when no widget of that kind is placed.
            intentComplex.PutExtra("appWidgetIds", idComplex);

            //// Simple Widget
            int[] idSimple = AppWidgetManager.GetInstance(this.Application).GetAppWidgetIds(new ComponentName(this.Application, Class.FromType(typeof(WidgetSimple))));
            var intentSimple = new Intent(this, typeof(WidgetSimple));
            intentSimple.SetAction(AppWidgetManager.ActionAppwidgetUpdate);
            intentSimple.PutExtra("appWidgetIds", idSimple);

            this.SendBroadcast(intentComplex);
            this.SendBroadcast(intentSimple);
        }

        /// <summary>
        /// Starts the stopwatch.
        /// </summary>
        private void StartStopwatch()
        {
            //// Already enabled, return
            if (this.stopWatchEnabled)
            {
                return;
            }

            Toolkit.Log("Start");
            this.stopWatchDateTime = DateTime.Now;

            //// Enable stopwatch
            this.stopWatchEnabled = true;
        }

        /// <summary>
        /// Stops the stopwatch.
        /// </summary>
        private void StopStopwatch()
        {
            if (this.stopWatchEnabled)
            {
                Toolkit.Log("Stop");
                this.stopWatchEnabled = false;
            }
        }

        /// <summary>
        /// Resets the stopwatch and gets current time passed to milliseconds.
        /// </summary>
        private int ResetStopwatch()
        {
            // When the stopwatch is off no active time is added for the steps.
            if (this.stopWatchEnabled)
            {
                //// Get stopwatch time in milliseconds
                DateTime datetime = DateTime.Now;
                TimeSpan diff = datetime - this.stopWatchDateTime;
                int stopWatchTimeDiffMilsec = (int)diff.TotalMilliseconds;

                //// Reset stopwatch for next usage
                this.stopWatchDateTime = datetime;

                return stopWatchTimeDiffMilsec;
            }

            return 0;
        }

        /// <summary>
        /// Raises the accuracy changed callback.
        /// </summary>
        /// <param name="sensor">Sensor.</param>
        /// <param name="accuracy">Accuracy.</param>
        void ISensorEventListener.OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {
            Toolkit.Log(string.Empty);
        }

        /// <summary>
        /// Raises the sensor changed callback.
        /// </summary>
        /// <param name="e">Event data.</param>
        void ISensorEventListener.OnSensorChanged(SensorEvent e)
        {
            //// Step counter sensor
            if (e.Sensor.Type == SensorType.StepCounter || e.Sensor.Type == SensorType.Accelerometer)
            {
                // The step counter reports a running total since boot, so only the change from
                // baseStepCount is a new step count; for an accelerometer event Values[0] is an
                // axis reading, and its value is replaced below.
                var totalStepCount = (int)e.Values[0];
                // The base is static and starts at -1, so the first reading after the process
                // starts only sets the base and yields a difference of zero, and nothing is
                // recorded for it.
                if (baseStepCount < 0)
                {
                    baseStepCount = totalStepCount;
                }

                // Example: base 10400, reading 10412 gives 12 new steps; after a reboot the total
                // restarts lower, the difference is negative and is dropped below, and the base
                // moves to the new total.
                int diffStepsCount = totalStepCount - baseStepCount;

                //// Accelerometer sensor, override
                if (e.Sensor.Type == SensorType.Accelerometer)
                {
                    // For the accelerometer, the engine's result is used directly as the new step
                    // count, not as a running total.
                    totalStepCount = this.engine.CheckAccelerometerDataForSteps(e);
                    diffStepsCount = totalStepCount;
                }
                else
                {
                    // Moving the base to every step counter reading makes each event count only
                    // the steps since the previous event; this happens before the pause check, so
                    // steps taken while paused are discarded rather than counted later.
                    baseStepCount = totalStepCount;
                }

                //// Step counting is paused
                if (AppState.Get.PauseStepCounting)
                {
                    return;
                }

                // Zero or negative differences (first reading, reboot, no new steps) record
                // nothing and trigger no UI refresh.
                if (diffStepsCount <= 0)
                {
                    return;
                }

                //// (Re)start stopwatch
                this.StartStopwatch();

                //// First usage of the app
                if (AppState.Get.HoursArray.Count == 0)
                {
                    this.AddNewHourRecord(diffStepsCount);
                }
                else
                {
                    // Only the day of month is compared, so a record from the same day number in
                    // an earlier month is taken as today; AddNewHourRecord handles the real date
                    // change.
                    if (DateTime.Now.Day == AppState.Get.HoursArray[0].day)
                    {
                        if (DateTime.Now.Hour == AppState.Get.HoursArray[0].hour)
                        {
                            ATHour currentHour = AppState.Get.HoursArray[0];
                            currentHour.steps += diffStepsCount;

                            //// Get stopwatch time in minutes
                            float stopWatchTimeDiffMin = this.ResetStopwatch() / 1000f / 60f;
                            float stopWatchTimeDiffMinFixed = Toolkit.FixActiveTime(stopWatchTimeDiffMin, diffStepsCount);

                            currentHour.time += stopWatchTimeDiffMinFixed;
                            AppState.Get.HoursArray[0] = currentHour;
                            AppState.Get.TodayStepsCount += diffStepsCount;
                            AppState.Get.TodayActiveTime += stopWatchTimeDiffMinFixed;
                            Toolkit.Log("currentHour.steps: " + currentHour.steps + " (diff: " + diffStepsCount + ", today: " + AppState.Get.TodayStepsCount + ") / " + "time: " + (currentHour.time * 60) + "s (diff: " + (stopWatchTimeDiffMinFixed * 60) + "s, today: " + (AppState.Get.TodayActiveTime * 60) + "s)");
                        }
                        else
                        {
                            //// New hour or day, add a new item to DataArray
                            this.AddNewHourRecord(diffStepsCount);
                        }
                    }
                    else
                    {
                        //// New hour or day, add a new item to DataArray
                        this.AddNewHourRecord(diffStepsCount);
                    }
                }

                //// Update statistics on AppState
                AppState.Get.CurrentHourStepsCount = AppState.Get.HoursArray[0].steps;
                AppState.Get.CurrentHourActiveTime = AppState.Get.HoursArray[0].time;
                AppState.Get.CurrentHourDate = string.Format("{0}-{1}-{2} {3}:00", DateTime.Now.Year, DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString("D2"), DateTime.Now.Hour.ToString("D2"));

                //// Notify broadcast
                this.SendBroadcast(new Intent("RefreshInterface"));

                //// Update notifications
                int previousSteps = (AppState.Get.DaysArray.Count > 1) ? AppState.Get.DaysArray[1].steps : 0;
                this.notifications.Create(this.isRunning, AppState.Get.TodayStepsCount, previousSteps, NotificationTypes.Ongoing, GoalReachedTypes.GoalReached);

                //// In case if steps widget is being used. Notify it to update itself
                this.UpdateWidget();

                //// Check if user has reached the daily goal progress for the first time (50% and 100%)
                if (AppState.Get.DailyProgressNotification)
                {
                    // Example: a weekly target of 70000 gives 10000 steps for today and an
                    // interval of 1000, so the half-way notice fires between 5000 and 6000 steps.
                    int stepsForToday = AppState.Get.TargetWeeklySteps / 7;
                    int stepsIntervalForToday = stepsForToday / 10;
                    var datetimeCurrent = DateTime.Today;

                    //// Daily goal reached
                    if (AppState.Get.TodayStepsCount >= stepsForToday)
                    {
                        // Comparing today with the stored date allows each notice at most once per
                        // calendar day; the stored string has hour 00 because it is built from
                        // DateTime.Today.
                        if (DateTime.Compare(DateTime.Today, Convert.ToDateTime(AppState.Get.DailyProgress100LastShownDate)) > 0)
                        {
                            this.notifications.Create(this.isRunning, 0, 0, NotificationTypes.DailyProgress, GoalReachedTypes.GoalReached);
                            AppState.Get.DailyProgress100LastShownDate = string.Format("{0}-{1}-{2} {3}:00", datetimeCurrent.Year, datetimeCurrent.Month.ToString("D2"), datetimeCurrent.Day.ToString("D2"), datetimeCurrent.Hour.ToString("D2"));
                        }
                    }
                    else
                    {
                        //// Half way through the daily goal
                        if (AppState.Get.TodayStepsCount >= (stepsIntervalForToday * 5) && AppState.Get.TodayStepsCount <= (stepsIntervalForToday * 6))
                        {
                            if (DateTime.Compare(DateTime.Today, Convert.ToDateTime(AppState.Get.DailyProgress50LastShownDate)) > 0)
                            {
                                this.notifications.Create(this.isRunning, 0, 0, NotificationTypes.DailyProgress, GoalReachedTypes.GoalHalfReached);
                                AppState.Get.DailyProgress50LastShownDate = string.Format("{0}-{1}-{2} {3}:00", datetimeCurrent.Year, datetimeCurrent.Month.ToString("D2"), datetimeCurrent.Day.ToString("D2"), datetimeCurrent.Hour.ToString("D2"));
                            }
                        }
                    }
                }
            }
            else if (e.Sensor.Type == SensorType.Pressure)
            {
                // Altitude is derived from pressure against the standard sea-level pressure, so
                // only changes between readings matter, not the absolute value.
                float currentAltitude = SensorManager.GetAltitude(SensorManager.PressureStandardAtmosphere, e.Values[0]);

                //// No point of comparison, since accelerometer is returning zero/empty values or its the first altitude check after startup/reboot
                if (AppState.Get.CurrentAltitude == 0)
                {
                    this.UpdateAltitude(currentAltitude);
                    return;
                }

                var difference = currentAltitude - AppState.Get.CurrentAltitude;

                // Example: with an interval of 3 m, a climb of 7 m after more than 20 steps adds 2
                // floors; the altitude base is then reset, discarding the 1 m remainder.
                if (difference > AppState.Get.BarometerMinAltitudeInterval && AppState.Get.StepsSinceLastAltitudeUpdate > 20)
                {
                    // This indexes HoursArray[0] with no empty check, so the list is expected to
                    // hold at least one hour by the time a climb is counted.
                    ATHour rec = AppState.Get.HoursArray[0];
                    rec.floors += (int)(difference / AppState.Get.BarometerMinAltitudeInterval);
                    AppState.Get.HoursArray[0] = rec;
                    this.UpdateAltitude(currentAltitude);
                    return;
                }

                // A large drop only moves the base down, so descending stairs never adds floors
                // but a later climb is measured from the lower level.
                if (-1 * difference > AppState.Get.BarometerMinAltitudeInterval)
                {
                    this.UpdateAltitude(currentAltitude);
                    return;
                }
            }
            else
            {
                Toolkit.Log("Event parsing for sensor type " + e.Sensor.Type + " not implemented");
            }
        }

        /// <summary>
        /// Add new hour record.
        /// </summary>
        /// <param name="diffStepsCount">diff steps</param>
        private void AddNewHourRecord(int diffStepsCount)
        {
            //// Get stopwatch time in minutes
            float stopWatchTimeDiffMin = this.ResetStopwatch() / 1000f / 60f;
            float stopWatchTimeDiffMinFixed = Toolkit.FixActiveTime(stopWatchTimeDiffMin, diffStepsCount);

            DateTimeFormatInfo dateInfo = DateTimeFormatInfo.CurrentInfo;
            int weekOfYear = dateInfo.Calendar.GetWeekOfYear(DateTime.Now, dateInfo.CalendarWeekRule, dateInfo.FirstDayOfWeek);

            var newHourRecord = new ATHour(
                diffStepsCount,
                0,
                stopWatchTimeDiffMinFixed,
                DateTime.Now.Hour,
                DateTime.Now.Day,
                (int)DateTime.Now.DayOfWeek,
                weekOfYear,
                DateTime.Now.Month,
                DateTime.Now.Year);

            AppState.Get.HoursArray.Insert(0, newHourRecord);
            AppState.Get.TodayStepsCount += diffStepsCount;
            AppState.Get.TodayActiveTime += stopWatchTimeDiffMinFixed;

            //// Save to Data.xml to disk
            var io = new DataIO();
            // Every new hour record is written to disk right away, so a killed process loses at
            // most the steps within the current hour.
            io.WriteDataToFile(AppState.Get.XMLLock, false);

            //// Date has changed, recalculate TodayStepsCount side value.
            if (AppState.Get.HoursArray.Count > 1)
            {
                ATHour secondHour = AppState.Get.HoursArray[1];
                // When the new record starts a new day or month, today's totals are restarted from
                // this record alone instead of adding to yesterday's sum.
                if (secondHour.day != newHourRecord.day || secondHour.month != newHourRecord.month)
                {
                    AppState.Get.TodayStepsCount = diffStepsCount;
                    AppState.Get.TodayActiveTime = stopWatchTimeDiffMinFixed;
                    this.engine.PopulateInternalArrays();
                }
            }
        }

        /// <summary>
        /// Calculate today's total steps and time and update AppState values.
        /// </summary>
        public void CalculateTodayStepsAndTime()
        {
            // Hours are stored newest first, so the sum stops at the first record that is not from
            // today.
            AppState.Get.TodayStepsCount = 0;
            AppState.Get.TodayActiveTime = 0;
            if (AppState.Get.HoursArray.Count == 0)
            {
                return;
            }

            for (int i = 0; i < AppState.Get.HoursArray.Count; i++)
            {
                var hour = AppState.Get.HoursArray[i];
                if (hour.year != DateTime.Now.Year)
                {
                    break;
                }

                if (hour.month != DateTime.Now.Month)
                {
                    break;
                }

                if (hour.day != DateTime.Now.Day)
                {
                    break;
                }

                AppState.Get.TodayStepsCount += hour.steps;
                AppState.Get.TodayActiveTime += hour.time;
            }
        }

        /// <summary>
        /// Update current altitude in AppState.
        /// </summary>
        /// <param name="currentAltitude">Current altitude.</param>
        private void UpdateAltitude(float currentAltitude)
        {
            AppState.Get.CurrentAltitude = currentAltitude;
            AppState.Get.StepsSinceLastAltitudeUpdate = 0;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged == null)
            {
                return;
            }

            this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Motion service binder.
    /// </summary>
    public class MotionServiceBinder : Binder
    {
        /// <summary>
        /// Motion service instance variable.
        /// </summary>
        private MotionService motionService;

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionServiceBinder"/> class.
        /// </summary>
        /// <param name="service">Motion service.</param>
        public MotionServiceBinder(MotionService service)
        {
            System.Console.WriteLine("MotionServiceBinder");
            this.motionService = service;
        }

        /// <summary>
        /// Gets the motion service instance.
        /// </summary>
        /// <value>Motion service.</value>
        public MotionService MotionService
        {
            get
            {
                return this.motionService;
            }
        }
    }

    /// <summary>
    /// Motion service connection.
    /// </summary>
    public class MotionServiceConnection : Java.Lang.Object, IServiceConnection
    {
        /// <summary>
        /// Activity instance variable.
        /// </summary>
        private ActivityMain activity;

        /// <summary>
        /// Initializes a new instance of the <see cref="MotionServiceConnection"/> class.
        /// </summary>
        /// <param name="activity">Activity.</param>
        public MotionServiceConnection(ActivityMain activity)
        {
            System.Console.WriteLine("MotionServiceConnection");
            this.activity = activity;
        }

        /// <summary>
        /// Raise the service connected callback.
        /// </summary>
        /// <param name="name">Component name.</param>
        /// <param name="service">Service.</param>
        public void OnServiceConnected(ComponentName name, IBinder service)
        {
            System.Console.WriteLine("OnServiceConnected");
            var binder = service as MotionServiceBinder;
            if (binder != null)
            {
                this.activity.Binder = binder;
                this.activity.IsBound = true;
            }
        }

        /// <summary>
        /// Raise the service disconnected callback.
        /// </summary>
        /// <param name="name">Component name.</param>
        public void OnServiceDisconnected(ComponentName name)
        {
            System.Console.WriteLine("OnServiceDisconnected");
            this.activity.IsBound = false;
        }
    }

    /// <summary>
    /// Activity recognition service.
    /// </summary>
    [Service(Exported = false)]
    public class ServiceActivityRecognition : IntentService
    {
        /// <summary>
        /// Raises the handle intent callback.
        /// </summary>
        /// <param name="intent">Intent.</param>
        protected override void OnHandleIntent(Intent intent)
        {
            if (ActivityRecognitionResult.HasResult(intent))
            {
                ActivityRecognitionResult result = ActivityRecognitionResult.ExtractResult(intent);
                this.HandleDetectedActivity(result.ProbableActivities);
            }
        }

        /// <summary>
        /// Handles the detected activity.
        /// </summary>
        /// <param name="probableActivities">Probable activities.</param>
        private void HandleDetectedActivity(IList<DetectedActivity> probableActivities)
        {
            Toolkit.Log("------------");
            // Still is the fallback when the list is empty or no confidence is above zero.
            var activeDetectedActivity = DetectedActivity.Still;
            int highestConfidence = 0;

            int type = 0;
            int confidence = 0;

            for (int i = 0; i < probableActivities.Count; i++)
            {
                type = probableActivities[i].Type;
                confidence = probableActivities[i].Confidence;

                Toolkit.Log(string.Format("{0} ({1}%)", Toolkit.GetDetectedActivityString(type), confidence));

                //// Store activity with highest confidence
                if (probableActivities[i].Confidence > highestConfidence)
                {
                    activeDetectedActivity = probableActivities[i].Type;
                    highestConfidence = probableActivities[i].Confidence;
                }
            }

            //// In anything besides ON_FOOT and STILL don't broadcast an event
            if (activeDetectedActivity == DetectedActivity.OnFoot || activeDetectedActivity == DetectedActivity.Still)
            {
                //// Broadcast and notify MotionService if confidence is over 50%
                if (highestConfidence >= 50)
                {
                    Toolkit.Log(string.Format("Broadcast: {0} ({1}%)", Toolkit.GetDetectedActivityString(activeDetectedActivity), highestConfidence));

                    var intent = new Intent("UpdateUserActivityType");
                    intent.PutExtra("activity", activeDetectedActivity);
                    intent.PutExtra("confidence", highestConfidence);
                    this.SendBroadcast(intent);
                }
            }

            //// Confident IN_VEHICLE detection pauses step counting
            if (activeDetectedActivity == DetectedActivity.InVehicle)
            {
                // A confident vehicle result returns before the resume below, so the pause stays
                // until another known activity is detected.
                if (highestConfidence >= 70)
                {
                    Toolkit.Log("Pause step counting (InVehicle or OnBicycle)");
                    AppState.Get.PauseStepCounting = true;
                    return;
                }
            }

            //// Any known activity resumes step counting
            if (activeDetectedActivity != DetectedActivity.Unknown)
            {
                AppState.Get.PauseStepCounting = false;
            }
        }
    }

    /// <summary>
    /// Activity recognition request failure listener.
    /// </summary>
    public class ActivityRecognitionRequestFailureListener : Java.Lang.Object, IOnFailureListener
    {
        /// <summary>
        /// Raises the failure callback.
        /// </summary>
        /// <param name="e">Exception.</param>
        public void OnFailure(Java.Lang.Exception e)
        {
            Toolkit.Log("ActivityRecognition request failed");
        }
    }

    /// <summary>
    /// Activity recognition request success listener.
    /// </summary>
    public class ActivityRecognitionRequestSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        /// <summary>
        /// Raises the success callback.
        /// </summary>
        /// <param name="result">Result.</param>
        public void OnSuccess(Java.Lang.Object result)
        {
            Toolkit.Log("ActivityRecognition request success");
        }
    }

    /// <summary>
    /// Activity recognition remove failure listener.
    /// </summary>
    public class ActivityRecognitionRemoveFailureListener : Java.Lang.Object, IOnFailureListener
    {
        /// <summary>
        /// Raises the failure callback.
        /// </summary>
        /// <param name="e">Exception.</param>
        public void OnFailure(Java.Lang.Exception e)
        {
            Toolkit.Log("ActivityRecognition removal failed");
        }
    }

    /// <summary>
    /// Activity recognition remove success listener
    /// </summary>
    public class ActivityRecognitionRemoveSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        /// <summary>
        /// Raises the success callback.
        /// </summary>
        /// <param name="result">Result.</param>
        public void OnSuccess(Java.Lang.Object result)
        {
            Toolkit.Log("ActivityRecognition removal success");
        }
    }
}
