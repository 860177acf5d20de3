/*
 * Keeps the app's settings and running counters in one lazily created instance reached through
 * Get, and mirrors most settings into the default Android shared preferences. The constructor
 * detects the device type and the culture's clock format, then opens the preferences and one
 * editor. It then reads each stored value back through its property setter. Most setters assign
 * the field, stage it on the shared editor and commit, so a change survives a restart. Other
 * values, such as the barometer flag, the pause flags, today's totals and the altitude, live only
 * in memory, and XMLLock hands callers one shared lock object.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.OS;
using ActivityTracker.Engine;
using Android.Content.PM;
using static Android.Content.ClipData;

namespace ActivityTracker
{
	public class AppState
	{
		/// <summary>
		/// Created on the first read of Get and then reused for the life of the process; nothing in
		/// this class resets it.
		/// </summary>
		private static AppState instance = null;
		/// <summary>
		/// Serializes Get, so two threads reading it at once cannot each build an AppState and run
		/// the preference load twice.
		/// </summary>
		private static readonly object padlock = new object();

		public static AppState Get
		{
			get
			{
				// The null check and the creation both sit inside the lock, so every caller after
				// the first gets the same instance back.
				lock (padlock)
				{
					if (instance == null)
					{
						instance = new AppState();
					}
					return instance;
				}
			}
		}

        /// <summary>
        /// The record lists start empty in the constructor. The setters replace the whole list
        /// reference, so callers share whatever list they assign.
        /// </summary>
        private List<ATHour> hoursArray;
        public List<ATHour> HoursArray
        {
            get { return hoursArray; }

            set
            {
                hoursArray = value;
            }
        }

        private List<ATDay> daysArray;
        public List<ATDay> DaysArray
        {
            get { return daysArray; }

            set
            {
                daysArray = value;
            }
        }

        private List<ATWeek> weeksArray;
        public List<ATWeek> WeeksArray
        {
            get { return weeksArray; }

            set
            {
                weeksArray = value;
            }
        }

        private List<ATMonth> monthsArray;
        public List<ATMonth> MonthsArray
        {
            get { return monthsArray; }

            set
            {
                monthsArray = value;
            }
        }

        /// <summary>
        /// Static, yet set by the instance constructor, so it stays null until Get has been read
        /// once.
        /// </summary>
        public static ISharedPreferences Pref { get; set; }
        /// <summary>
        /// One editor serves every setter. PutX only stages a value and Commit writes all staged
        /// values, so a setter that commits also saves anything staged before it.
        /// </summary>
        private static ISharedPreferencesEditor PrefEdit { get; set; }

        /// <summary>
        /// These field initializers are the defaults passed to the preference reads in the
        /// constructor, used whenever a key has never been stored.
        /// </summary>
        private int appTheme = 0;

        private int appLaunchCounter = 0;

        private bool proVersion = false;

        private bool isEmulator = false;

        private bool isStepCounterAvailable = true;
        private bool isBarometerAvailable = false;

        /// <summary>
        /// A weekly target of 21000 gives a TargetDailySteps default of 3000.
        /// </summary>
        private int targetWeeklySteps = 21000;

        private bool metricSystem = true;
        /// <summary>
        /// Never read from preferences; the constructor derives it from the current culture's time
        /// pattern.
        /// </summary>
        private bool timeFormat24 = false;

        private bool pauseStepCounting = false;

        private bool useAccelerometer = false;

        private int accelerometerSensitivity = 3;

        /// <summary>
        /// Stored as a plain integer with a default of 1; this class gives the number no meaning of
        /// its own.
        /// </summary>
        private int userSex = 1;

        private float userHeight = 175.0f;
        private float userWeight = 80.0f;

        private float userStepLength = 0.0f;

        private int todayWidgetTheme = 0;

        private int todayWidgetLeftStat = 0;
        private int todayWidgetRightStat = 1;

        private int todayWidgetTransparency = 4;

        private bool appIconBadge = true;

        private bool appNotifications = true;

        private bool dailyProgressNotification = true;

        private string dailyProgress50LastShownDate = "";
        private string dailyProgress100LastShownDate = "";

        private bool weeklyOverviewNotification = true;

        private string weeklyOverviewLastShownDate = "";

        private int mainNotifTheme = 0;

        private bool mainNotifSystemTheme = true;

        private bool mainNotifTextOnly = false;

        private int mainNotifLeftStat = 0;
        private int mainNotifRightStat = 1;

        private int watchAppLeftStat = 0;
        private int watchAppRightStat = 1;

        //SAVE
        private bool dataFromStorageLoaded = false;

        private bool pauseAds = false;

        /// <summary>
        /// Today's totals are kept only in memory, while the current-hour values below are
        /// persisted so they survive a restart.
        /// </summary>
        private int todayStepsCount = 0;
        private float todayActiveTime = 0;
        private int currentHourStepsCount = 0;
        private float currentHourActiveTime = 0;
        /// <summary>
        /// Empty until a stored value is read; this class imposes no format on it.
        /// </summary>
        private string currentHourDate = "";

        // 3.5m / 1 floor
        private float barometerMinAltitudeInterval = 3.5f;

        /// <summary>
        /// Memory only, starting at 0 for each new instance.
        /// </summary>
        private float currentAltitude = 0;

        private int stepsSinceLastAltitudeUpdate = 0;

        // Lock

        private readonly object xmlLock = new object();

        public AppState()
        {
            // Set once here and never stored; the property below has no setter.
            isEmulator = Toolkit.IsEmulator();

			HoursArray = new List<ATHour>();
            DaysArray = new List<ATDay>();
            WeeksArray = new List<ATWeek>();
            MonthsArray = new List<ATMonth>();

            DateTime zeroTime = new DateTime(1970, 1, 1);
            // Builds the default for the last-shown dates as year-month-day hour:00 with two-digit
            // padding. For this date it gives 1970-01-01 00:00.
            string strZeroTime = string.Format("{0}-{1}-{2} {3}:00", zeroTime.Year, zeroTime.Month.ToString("D2"), zeroTime.Day.ToString("D2"), zeroTime.Hour.ToString("D2"));

            dailyProgress50LastShownDate = strZeroTime;
            dailyProgress100LastShownDate = strZeroTime;
            weeklyOverviewLastShownDate = strZeroTime;

            string timePattern = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern;
            // A short time pattern that contains H uses the 24-hour clock. For example, HH:mm
            // matches, while h:mm tt, with a lowercase h, does not, because the regex is
            // case-sensitive.
            if (Regex.IsMatch(timePattern, "H"))
            {
                timeFormat24 = true;
            }

            // Must run before any setter below, because every persisting setter writes through
            // PrefEdit.
            Pref = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            PrefEdit = Pref.Edit();

			// Each read goes through its property setter, so the loaded value, or the default, is
			// written back and committed one key at a time.
			AppTheme = Pref.GetInt("AppTheme", appTheme);
			AppLaunchCounter = Pref.GetInt("AppLaunchCounter", appLaunchCounter);
            ProVersion = Pref.GetBoolean("ProVersion", proVersion);

            IsStepCounterAvailable = Pref.GetBoolean("IsStepCounterAvailable", isStepCounterAvailable);

            TargetWeeklySteps = Pref.GetInt("TargetWeeklySteps", targetWeeklySteps);

            MetricSystem = Pref.GetBoolean("MetricSystem", metricSystem);

            UseAccelerometer = Pref.GetBoolean("UseAccelerometer", useAccelerometer);
            AccelerometerSensitivity = Pref.GetInt("AccelerometerSensitivity", accelerometerSensitivity);

            // Stored under the keys Height and Weight rather than the property names. Changing
            // these keys would leave earlier saved values unread.
            UserHeight = Pref.GetFloat("Height", userHeight);
            UserWeight = Pref.GetFloat("Weight", userWeight);
            UserSex = Pref.GetInt("UserSex", userSex);
            UserStepLength = Pref.GetFloat("UserStepLength", userStepLength);

            TodayWidgetTheme = Pref.GetInt("TodayWidgetTheme", todayWidgetTheme);
            TodayWidgetLeftStat = Pref.GetInt("TodayWidgetLeftStat", todayWidgetLeftStat);
            TodayWidgetRightStat = Pref.GetInt("TodayWidgetRightStat", todayWidgetRightStat);
            // The key is TodayWidgetTransLevel, not the property name; both the load and the
            // setter must use the same string.
            TodayWidgetTransparency = Pref.GetInt("TodayWidgetTransLevel", todayWidgetTransparency);

            AppIconBadge = Pref.GetBoolean("AppIconBadge", appIconBadge);

            AppNotifications = Pref.GetBoolean("AppNotifications", appNotifications);

            DailyProgressNotification = Pref.GetBoolean("DailyProgressNotification", dailyProgressNotification);

            // Falls back to the 1970-01-01 00:00 string built above when nothing has been stored.
            DailyProgress50LastShownDate = Pref.GetString("DailyProgress50LastShownDate", dailyProgress50LastShownDate);
            DailyProgress100LastShownDate = Pref.GetString("DailyProgress100LastShownDate", dailyProgress100LastShownDate);

            WeeklyOverviewNotification = Pref.GetBoolean("WeeklyOverviewNotification", weeklyOverviewNotification);

            WeeklyOverviewLastShownDate = Pref.GetString("WeeklyOverviewLastShownDate", weeklyOverviewLastShownDate);

            MainNotifTheme = Pref.GetInt("MainNotifTheme", mainNotifTheme);
            MainNotifSystemTheme = Pref.GetBoolean("MainNotifSystemTheme", mainNotifSystemTheme);
            MainNotifTextOnly = Pref.GetBoolean("MainNotifTextOnly", mainNotifTextOnly);

            MainNotifLeftStat = Pref.GetInt("MainNotifLeftStat", mainNotifLeftStat);
            MainNotifRightStat = Pref.GetInt("MainNotifRightStat", mainNotifRightStat);

            WatchAppLeftStat = Pref.GetInt("WatchAppLeftStat", watchAppLeftStat);
            WatchAppRightStat = Pref.GetInt("WatchAppRightStat", watchAppRightStat);

            // Only the current-hour counters are restored here; today's totals start at zero each
            // time an instance is built.
            CurrentHourStepsCount = Pref.GetInt("CurrentHourStepsCount", currentHourStepsCount);
            CurrentHourActiveTime = Pref.GetFloat("CurrentHourActiveTime", currentHourActiveTime);
            CurrentHourDate = Pref.GetString("CurrentHourDate", currentHourDate);
        }
        public int AppLaunchCounter
        {
            get { return appLaunchCounter; }
            set {
                appLaunchCounter = value;

                PrefEdit.PutInt("AppLaunchCounter", appLaunchCounter);
            }
        }
        /// <summary>
        /// Committed on each assignment, so the flag persists across restarts.
        /// </summary>
        public bool ProVersion
        {
            get { return proVersion; }
            set
            {
                proVersion = value;

                PrefEdit.PutBoolean("ProVersion", proVersion);
                PrefEdit.Commit();
            }
        }
        
        /// <summary>
        /// Read-only; its value comes from Toolkit.IsEmulator in the constructor.
        /// </summary>
        public bool IsEmulator
		{
			get
			{
				return isEmulator;
			}
		}
        /// <summary>
        /// Neither loaded nor saved, so it is false after each start until something sets it.
        /// </summary>
        public bool IsBarometerAvailable
        {
            get { return isBarometerAvailable; }
            set
            {
                isBarometerAvailable = value;
            }
        }
        public bool IsStepCounterAvailable
		{
			get
			{
				return isStepCounterAvailable;
			}
			set
			{
				isStepCounterAvailable = value;

                PrefEdit.PutBoolean("IsStepCounterAvailable", isStepCounterAvailable);
                PrefEdit.Commit();
            }
		}
        /// <summary>
        /// Changing the weekly target also changes TargetDailySteps, which is computed from it on
        /// every read.
        /// </summary>
        public int TargetWeeklySteps
        {
            get { return targetWeeklySteps; }
            set
            {
                targetWeeklySteps = value;

                PrefEdit.PutInt("TargetWeeklySteps", targetWeeklySteps);
                PrefEdit.Commit();
            }
        }
        /// <summary>
        /// Derived, not stored. Integer division drops the remainder, so 21000 gives 3000 and 20000
        /// gives 2857.
        /// </summary>
        public int TargetDailySteps
        {
            get { return targetWeeklySteps / 7; }
        }
        public bool MetricSystem
        {
            get { return metricSystem; }
            set
            {
                metricSystem = value;

                PrefEdit.PutBoolean("MetricSystem", metricSystem);
                PrefEdit.Commit();
            }
        }
        public bool TimeFormat24
        {
            get { return timeFormat24; }
        }
        /// <summary>
        /// Memory only, so it returns to false with each new instance.
        /// </summary>
        public bool PauseStepCounting
        {
            get { return pauseStepCounting; }
            set
            {
                pauseStepCounting = value;
            }
        }
        public bool UseAccelerometer
        {
            get { return useAccelerometer; }
            set
            {
                useAccelerometer = value;

                PrefEdit.PutBoolean("UseAccelerometer", useAccelerometer);
                PrefEdit.Commit();
            }
        }
        public int AccelerometerSensitivity
        {
            get { return accelerometerSensitivity; }
            set
            {
                accelerometerSensitivity = value;

                PrefEdit.PutInt("AccelerometerSensitivity", accelerometerSensitivity);
                PrefEdit.Commit();
            }
        }
        public float UserHeight
        {
            get { return userHeight; }
            set
            {
                userHeight = value;

                PrefEdit.PutFloat("Height", userHeight);
                PrefEdit.Commit();
            }
        }
        public float UserWeight
        {
            get { return userWeight; }
            set
            {
                userWeight = value;

                PrefEdit.PutFloat("Weight", userWeight);
                PrefEdit.Commit();
            }
        }
        public int UserSex
        {
            get { return userSex; }
            set
            {
                userSex = value;

                PrefEdit.PutInt("UserSex", userSex);
                PrefEdit.Commit();
            }
        }
        /// <summary>
        /// Defaults to 0 when never stored; nothing in this class derives it from height or sex.
        /// </summary>
        public float UserStepLength
        {
            get { return userStepLength; }
            set
            {
                userStepLength = value;

                PrefEdit.PutFloat("UserStepLength", userStepLength);
                PrefEdit.Commit();
            }
        }
        public int AppTheme
        {
            get { return appTheme; }
            set {
                appTheme = value;

                PrefEdit.PutInt("AppTheme", appTheme);
                PrefEdit.Commit();
			}
        }
        public int TodayWidgetTheme
        {
            get { return todayWidgetTheme; }
            set
            {
                todayWidgetTheme = value;

                PrefEdit.PutInt("TodayWidgetTheme", todayWidgetTheme);
                PrefEdit.Commit();
            }
        }
        public int TodayWidgetLeftStat
        {
            get { return todayWidgetLeftStat; }
            set
            {
                todayWidgetLeftStat = value;

                PrefEdit.PutInt("TodayWidgetLeftStat", todayWidgetLeftStat);
                PrefEdit.Commit();
            }
        }
        public int TodayWidgetRightStat
        {
            get { return todayWidgetRightStat; }
            set
            {
                todayWidgetRightStat = value;

                PrefEdit.PutInt("TodayWidgetRightStat", todayWidgetRightStat);
                PrefEdit.Commit();
            }
        }
        public int TodayWidgetTransparency
        {
            get { return todayWidgetTransparency; }
            set
            {
                todayWidgetTransparency = value;

                PrefEdit.PutInt("TodayWidgetTransLevel", todayWidgetTransparency);
                PrefEdit.Commit();
            }
        }
        public bool AppIconBadge
        {
            get { return appIconBadge; }
            set
            {
                appIconBadge = value;

                PrefEdit.PutBoolean("AppIconBadge", appIconBadge);
                PrefEdit.Commit();
            }
        }
        public bool AppNotifications
        {
            get { return appNotifications; }
            set
            {
                appNotifications = value;

                PrefEdit.PutBoolean("AppNotifications", appNotifications);
                PrefEdit.Commit();
            }
        }
        public bool DailyProgressNotification
        {
            get { return dailyProgressNotification; }
            set
            {
                dailyProgressNotification = value;

                PrefEdit.PutBoolean("DailyProgressNotification", dailyProgressNotification);
                PrefEdit.Commit();
            }
        }
        /// <summary>
        /// A plain string that this class neither parses nor validates; it stores and commits
        /// whatever it is given.
        /// </summary>
        public string DailyProgress50LastShownDate
        {
            get { return dailyProgress50LastShownDate; }
            set
            {
                dailyProgress50LastShownDate = value;

                PrefEdit.PutString("DailyProgress50LastShownDate", dailyProgress50LastShownDate);
                PrefEdit.Commit();
            }
        }
        public string DailyProgress100LastShownDate
        {
            get { return dailyProgress100LastShownDate; }
            set
            {
                dailyProgress100LastShownDate = value;

                PrefEdit.PutString("DailyProgress100LastShownDate", dailyProgress100LastShownDate);
                PrefEdit.Commit();
            }
        }
        public bool WeeklyOverviewNotification
        {
            get { return weeklyOverviewNotification; }
            set
            {
                weeklyOverviewNotification = value;

                PrefEdit.PutBoolean("WeeklyOverviewNotification", weeklyOverviewNotification);
                PrefEdit.Commit();
            }
        }
        public string WeeklyOverviewLastShownDate
        {
            get { return weeklyOverviewLastShownDate; }
            set
            {
                weeklyOverviewLastShownDate = value;

                PrefEdit.PutString("WeeklyOverviewLastShownDate", weeklyOverviewLastShownDate);
                PrefEdit.Commit();
            }
        }
        public int MainNotifTheme
        {
            get { return mainNotifTheme; }
            set
            {
                mainNotifTheme = value;

                PrefEdit.PutInt("MainNotifTheme", mainNotifTheme);
                PrefEdit.Commit();
            }
        }
        public bool MainNotifSystemTheme
        {
            get { return mainNotifSystemTheme; }
            set
            {
                mainNotifSystemTheme = value;

                PrefEdit.PutBoolean("MainNotifSystemTheme", mainNotifSystemTheme);
                PrefEdit.Commit();
            }
        }
        public bool MainNotifTextOnly
        {
            get { return mainNotifTextOnly; }
            set
            {
                mainNotifTextOnly = value;

                PrefEdit.PutBoolean("MainNotifTextOnly", mainNotifTextOnly);
                PrefEdit.Commit();
            }
        }
        public int MainNotifLeftStat
        {
            get { return mainNotifLeftStat; }
            set
            {
                mainNotifLeftStat = value;

                PrefEdit.PutInt("MainNotifLeftStat", mainNotifLeftStat);
                PrefEdit.Commit();
            }
        }
        public int MainNotifRightStat
        {
            get { return mainNotifRightStat; }
            set
            {
                mainNotifRightStat = value;

                PrefEdit.PutInt("MainNotifRightStat", mainNotifRightStat);
                PrefEdit.Commit();
            }
        }
        public int WatchAppLeftStat
        {
            get { return watchAppLeftStat; }
            set
            {
                watchAppLeftStat = value;

                PrefEdit.PutInt("WatchAppLeftStat", watchAppLeftStat);
                PrefEdit.Commit();
            }
        }
        public int WatchAppRightStat
        {
            get { return watchAppRightStat; }
            set
            {
                watchAppRightStat = value;

                PrefEdit.PutInt("WatchAppRightStat", watchAppRightStat);
                PrefEdit.Commit();
            }
        }

        //SAVE
        public bool DataFromStorageLoaded
        {
            get { return dataFromStorageLoaded; }
            set { dataFromStorageLoaded = value; }
        }
        public bool PauseAds
        {
            get { return pauseAds; }
            set { pauseAds = value; }
        }
        /// <summary>
        /// Plain assignment with no preference write, so the value exists only in this instance.
        /// </summary>
        public int TodayStepsCount
        {
            get { return todayStepsCount; }
            set
            {
                todayStepsCount = value;
            }
        }
        public float TodayActiveTime
        {
            get { return todayActiveTime; }
            set
            {
                todayActiveTime = value;
            }
        }
        /// <summary>
        /// Commit writes synchronously on every assignment, so each update of the counter costs one
        /// preference write.
        /// </summary>
        public int CurrentHourStepsCount
        {
            get { return currentHourStepsCount; }
            set
            {
                currentHourStepsCount = value;

                PrefEdit.PutInt("CurrentHourStepsCount", currentHourStepsCount);
                PrefEdit.Commit();
            }
        }
        public float CurrentHourActiveTime
        {
            get { return currentHourActiveTime; }
            set
            {
                currentHourActiveTime = value;

                PrefEdit.PutFloat("CurrentHourActiveTime", currentHourActiveTime);
                PrefEdit.Commit();
            }
        }
        /// <summary>
        /// Each of the three current-hour setters commits on its own, so updating all three means
        /// three separate writes.
        /// </summary>
        public string CurrentHourDate
        {
            get { return currentHourDate; }
            set
            {
                currentHourDate = value;

                PrefEdit.PutString("CurrentHourDate", currentHourDate);
                PrefEdit.Commit();
            }
        }
        public float BarometerMinAltitudeInterval
        {
            get { return barometerMinAltitudeInterval; }
        }
        /// <summary>
        /// Memory only, like CurrentAltitude; both start at 0 for each new instance.
        /// </summary>
        public int StepsSinceLastAltitudeUpdate
        {
            get { return stepsSinceLastAltitudeUpdate; }
            set
            {
                stepsSinceLastAltitudeUpdate = value;
            }
        }
        public float CurrentAltitude
		{
			get { return currentAltitude; }
            set
            {
                currentAltitude = value;
            }
        }

        //LOCK
        public object XMLLock
        {
            // Returns the same object on every read, so code across the app that locks on it
            // shares one lock while the single instance lives.
            get { return xmlLock; }
        }
    }
}
