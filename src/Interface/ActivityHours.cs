/*
 * Shows one day's step activity hour by hour in a chart, with arrows to move back and forward
 * through days and a close control. OnResume reads the day offset from the launching intent, where
 * 0 is today and higher values are further back. InitArraysForSelectedDay then builds per-hour
 * lists of values and formatted strings, UpdateLabelGoalProgress writes the date heading, and
 * InitCastleScrollView hands the lists to the chart view. The close button, back key and daily
 * button each set a result intent carrying ActivityType and DayIndex. Free users also get a banner
 * ad whose visibility follows PauseAds and ResumeAds broadcasts.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using System.Globalization;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.Util;
using Android.Views.Animations;
using Android.Graphics.Drawables.Shapes;
using Android.Gms.Ads;
using Android.Runtime;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using ActivityTracker.Engine;
using ActivityTracker.Business;

namespace ActivityTracker.Interface
{
    [Activity(Label = "ActivityHours", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar")]
    public class ActivityHours : Activity, View.IOnTouchListener, GestureDetector.IOnGestureListener
    {
        private RelativeLayout labelsContaniner;
        private CustomHours viewHours;
        private LinearLayout layout;

        private LayoutInflater inflater;
        private View rowView;

        private bool movedToNewActivity = false;
        /// <summary>
        /// Recreated on every OnResume; all buttons share this one detector to recognise a
        /// confirmed single tap.
        /// </summary>
        private Toolkit.HiddenReference<GestureDetector> singleTapDetector;

        private Bitmap iconsBitmap;
        private BitmapFactory.Options options;

        /// <summary>
        /// ScaledDensity, used to convert the touch offsets in OnTouch into pixels.
        /// </summary>
        private float scale;
        private float dx;

        private ImageView buttonClose;

        private TextView labelInformationType;
        private TextView labelHourlyActivity;
        private TextView labelProgress;
        private TextView labelGoalProgress;
        private TextView dailyActivityButton;

        private RelativeLayout buttonNextDayWrapper;
        private RelativeLayout buttonPrevDayWrapper;

        private Button buttonNextDay;
        private Button buttonPrevDay;

        /// <summary>
        /// Percent of the daily share of the weekly step target, computed in
        /// InitArraysForSelectedDay.
        /// </summary>
        private int dailyProgress;

        /// <summary>
        /// True until the first full load in OnResume finishes; InitCastleScrollView inflates and
        /// wires the chart only while it is set.
        /// </summary>
        private bool initialLoad = true;
        /// <summary>
        /// Stays -1 until OnResume first reads the "DayIndex" intent extra; after that, 0 is today
        /// and each step up is one day earlier, capped at the last index of AppState.Get.DaysArray.
        /// </summary>
        private int dayIndex = -1;

        /// <summary>
        /// 24 entries, one per hour of the shown day, with zero placeholders where nothing was
        /// recorded.
        /// </summary>
        private List<ATHour> hoursForDayArray;

        /// <summary>
        /// Parallel lists indexed by hour 0 to 23 and rebuilt together for each day; the numeric
        /// lists hold raw values and the string lists hold region-formatted labels for the chart
        /// view.
        /// </summary>
        private List<float> castleDataStepsValues;
        private List<float> castleDataActiveTimeValues;

        private List<string> castleDataSteps;
        private List<string> castleDataDistance;
        private List<string> castleDataCalories;
        private List<string> castleDataActiveTime;
        private List<string> castleDataBottomText;

        AdView bannerView;
        bool adCreated = false;

        BroadcastCenter broadcastReceiver;

        public int DayIndex { get => dayIndex; set => dayIndex = value; }

        public RelativeLayout BannerAdLayout { get; set; }
        public LinearLayout AdContainer { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.labels_activity);

            // Free users get the banner and a receiver that hides or restores it; the pro branch
            // collapses the ad area instead.
            if (!AppState.Get.ProVersion)
            {
                InitAdBanner();

                broadcastReceiver = new BroadcastCenter();
                // One receiver instance is registered for both PauseAds and ResumeAds, so the
                // single UnregisterReceiver in OnDestroy removes both.
                RegisterReceiver(broadcastReceiver, new IntentFilter("PauseAds"));
                broadcastReceiver.PauseAdsReceived += (sender, e) =>
                {
                    Toolkit.Log("ActivityHours.PauseAds");
                    // If the user became pro while the screen is open, the extra dashboard
                    // container is also collapsed to zero height, with width -1 meaning match
                    // parent; otherwise the ads are only hidden.
                    if (AppState.Get.ProVersion)
                    {
                        LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.dashboard_additional_container);
                        layout.LayoutParameters = new LinearLayout.LayoutParams(-1, 0);
                    }
                    AdContainer.Visibility = ViewStates.Invisible;
                    AdContainer.Alpha = 0;
                };

                RegisterReceiver(broadcastReceiver, new IntentFilter("ResumeAds"));
                broadcastReceiver.ResumeAdsReceived += (sender, e) =>
                {
                    Toolkit.Log("ActivityHours.ResumeAds");
                    // InitAdBanner fades an already created banner back in, or builds it now if it
                    // was never created.
                    InitAdBanner();
                };
            }
            else
            {
                LinearLayout layout = FindViewById<LinearLayout>(Resource.Id.dashboard_additional_container);
                layout.LayoutParameters = new LinearLayout.LayoutParams(-1, 0);

                // Pro users never load an ad, so the banner layout is emptied.
                BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.banner_ad_layout);
                BannerAdLayout.RemoveAllViews();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        protected override void OnDestroy()
        {
            // A receiver exists only for free users, since only they register one in OnCreate.
            if (broadcastReceiver != null)
            {
                UnregisterReceiver(broadcastReceiver);
            }
            base.OnDestroy();
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Created before the early return below, so touches keep working on resumes that skip
            // the reload.
            singleTapDetector = new Toolkit.HiddenReference<GestureDetector>();
            singleTapDetector.Value = new GestureDetector(this, new Toolkit.SingleTapConfirm());

            // Reads the extra only once; later resumes keep the day the user has navigated to.
            if (dayIndex == -1)
            {
                dayIndex = int.Parse(Intent.GetSerializableExtra("DayIndex").ToString());
            }

            // On later resumes a past day is left as it was; only today, index 0, is reloaded, so
            // today's figures are refreshed.
            if (dayIndex != 0 && initialLoad == false)
            {
                return;
            }

            options = new BitmapFactory.Options();
            // InScaled false keeps the icons bitmap at its stored pixel size, so the dx-based cell
            // offsets below line up with it.
            options.InScaled = false;
            iconsBitmap = Toolkit.GetIconsBitmap(this, options);

            scale = this.Resources.DisplayMetrics.ScaledDensity;
            // Side length in pixels of one square cell in the shared icons bitmap. The screen's
            // density is rounded first, so a density of 2.6 gives 30 * 3 = 90 px cells.
            dx = 30 * (float)System.Math.Round(this.Resources.DisplayMetrics.Density);

            labelHourlyActivity = FindViewById<TextView>(Resource.Id.LabelHourlyActivity);
            labelInformationType = FindViewById<TextView>(Resource.Id.LabelInformationType);
            labelGoalProgress = FindViewById<TextView>(Resource.Id.LabelGoalProgress);
            labelProgress = FindViewById<TextView>(Resource.Id.LabelProgress);
            buttonPrevDayWrapper = FindViewById<RelativeLayout>(Resource.Id.imgBtnPrevDayWrapper);
            buttonNextDayWrapper = FindViewById<RelativeLayout>(Resource.Id.imgBtnNextDayWrapper);
            buttonPrevDay = FindViewById<Button>(Resource.Id.imgBtnPrevDay);
            buttonNextDay = FindViewById<Button>(Resource.Id.imgBtnNextDay);
            dailyActivityButton = FindViewById<TextView>(Resource.Id.DailyButton);
            buttonClose = FindViewById<ImageView>(Resource.Id.ExitSDDR);

            // The cell at column 1 of the top row is the close icon; columns 2 and 3 hold the
            // previous and next arrows.
            buttonClose.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(1 * dx), (int)(0 * dx), (int)dx, (int)dx));
            // Returns ActivityType.None together with the current DayIndex, reporting the day the
            // user ended on.
            buttonClose.Click += delegate
            {
                Intent intent = new Intent();
                intent.PutExtra("ActivityType", (int)ActivityType.None);
                intent.PutExtra("DayIndex", DayIndex);
                SetResult(Result.Ok, intent);
                Finish();
            };

            labelHourlyActivity.Text = Resources.GetString(Resource.String.label_hourly_activity_title);
            labelHourlyActivity.Typeface = Toolkit.AvenirDemiBoldFont(this);
            labelHourlyActivity.SetTextSize(ComplexUnitType.Sp, 25f);
            labelHourlyActivity.SetTextColor(Color.White);

            labelInformationType.Typeface = Toolkit.AvenirMediumFont(this);
            labelInformationType.SetTextSize(ComplexUnitType.Sp, 20f);
            labelInformationType.SetTextColor(Color.White);

            labelGoalProgress.Typeface = Toolkit.AvenirMediumFont(this);
            labelGoalProgress.SetTextSize(ComplexUnitType.Sp, 22f);
            labelGoalProgress.SetTextColor(Color.White);

            labelProgress.Typeface = Toolkit.AvenirMediumFont(this);
            labelProgress.SetTextSize(ComplexUnitType.Sp, 22f);
            labelProgress.SetTextColor(Color.White);

            buttonPrevDay.Background = new BitmapDrawable(Resources, Bitmap.CreateBitmap(iconsBitmap, (int)(2 * dx), (int)(0 * dx), (int)dx, (int)dx));
            buttonNextDay.Background = new BitmapDrawable(Resources, Bitmap.CreateBitmap(iconsBitmap, (int)(3 * dx), (int)(0 * dx), (int)dx, (int)dx));

            // All five controls go through OnTouch, which tells them apart by reference.
            dailyActivityButton.SetOnTouchListener(this);
            buttonPrevDay.SetOnTouchListener(this);
            buttonNextDay.SetOnTouchListener(this);
            buttonPrevDayWrapper.SetOnTouchListener(this);
            buttonNextDayWrapper.SetOnTouchListener(this);

            // Order matters: the lists must be built before InitCastleScrollView passes them to
            // the chart, and InitArraysForSelectedDay writes labelProgress, which is looked up
            // above.
            InitArraysForSelectedDay(dayIndex);
            UpdateLabelGoalProgress(dayIndex);
            InitCastleScrollView();

            // Cleared only after the first full load, so InitCastleScrollView inflates the chart
            // once.
            initialLoad = false;
            movedToNewActivity = false;
        }

        /// <summary>
        /// Sets the same result as the close button before the default back handling finishes the
        /// activity.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent();
            intent.PutExtra("ActivityType", (int)ActivityType.None);
            intent.PutExtra("DayIndex", DayIndex);
            SetResult(Result.Ok, intent);

            base.OnBackPressed();
        }

        /// <summary>
        /// Returning true from OnDown lets a gesture continue; the other gesture callbacks return
        /// false or do nothing.
        /// </summary>
        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
            // Do nothing here.
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

        /// <summary>
        /// Every touch on the daily button or the day arrows is fed to the shared single-tap
        /// detector. A confirmed tap acts; any other event is offset horizontally and consumed by
        /// the final return true.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v == dailyActivityButton)
            {
                // Only a confirmed single tap switches to the daily view; ActivityType.Days plus
                // "Animate" tells the caller to open it animated.
                if (singleTapDetector.Value.OnTouchEvent(e))
                {
                    Intent intent = new Intent();
                    intent.PutExtra("ActivityType", (int)ActivityType.Days);
                    intent.PutExtra("DayIndex", DayIndex);
                    intent.PutExtra("Animate", true.ToString());
                    SetResult(Result.Ok, intent);
                    Finish();
                }
                else
                {
                    // Shifts the event 45 scaled units to the right, for example 90 px at a scaled
                    // density of 2.
                    e.SetLocation(e.GetX() + 45 * scale, e.GetY());
                }
            }

            if (v == buttonPrevDay || v == buttonPrevDayWrapper)
            {
                if (singleTapDetector.Value.OnTouchEvent(e))
                {
                    // Previous goes further back: dayIndex rises by one but never past the oldest
                    // entry, so with 30 entries in DaysArray it stops at 29.
                    dayIndex = System.Math.Min(dayIndex + 1, AppState.Get.DaysArray.Count() - 1);
                    InitArraysForSelectedDay(dayIndex);
                    UpdateLabelGoalProgress(dayIndex);
                    InitCastleScrollView();
                    // Returning false after a handled tap leaves the event unconsumed.
                    return false;
                }
                else
                {
                    e.SetLocation(e.GetX() + 15 * scale, e.GetY());
                }
            }

            if (v == buttonNextDay || v == buttonNextDayWrapper)
            {
                if (singleTapDetector.Value.OnTouchEvent(e))
                {
                    // Next moves toward today and stops at 0.
                    dayIndex = System.Math.Max(dayIndex - 1, 0);
                    InitArraysForSelectedDay(dayIndex);
                    UpdateLabelGoalProgress(dayIndex);
                    InitCastleScrollView();
                    return false;
                }
                else
                {
                    e.SetLocation(e.GetX() + 15 * scale, e.GetY());
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the chart on the first load and otherwise reuses it, feeding it the current day's
        /// lists and redrawing.
        /// </summary>
        private void InitCastleScrollView()
        {
            layout = FindViewById<LinearLayout>(Resource.Id.chartScrollLayout);

            // Inflation and the OnHourSelected subscription happen only on the first load, so the
            // handler is attached once.
            if (initialLoad)
            {
                layout.RemoveAllViews();
                inflater = LayoutInflater;
                rowView = inflater.Inflate(Resource.Layout.activity_dashboard_labels_chart, null);
                labelsContaniner = rowView.FindViewById<RelativeLayout> (Resource.Id.chartLabelsContainer);

                viewHours = rowView.FindViewById<CustomHours>(Resource.Id.hoursView);
                viewHours.OnHourSelected += new CustomHours.NewHourSelectedEventHandler(OnNewHourTapped);

                layout.AddView(rowView);
            }

            viewHours.Initialize(labelsContaniner, this.Resources.DisplayMetrics, castleDataStepsValues, castleDataActiveTimeValues,
                castleDataSteps, castleDataDistance, castleDataCalories, castleDataActiveTime, AppState.Get.TimeFormat24);

            viewHours.Invalidate();  

            var count = AppState.Get.DaysArray.Count() - 1;
            // Next is disabled on today and Previous on the oldest day; both buttons are then
            // passed to Toolkit.SetButtonStatus.
            buttonNextDay.Enabled = dayIndex == 0 ? false : true;
            buttonPrevDay.Enabled = dayIndex == count ? false : true;

            Toolkit.SetButtonStatus(buttonPrevDay);
            Toolkit.SetButtonStatus(buttonNextDay);
        }

        /// <summary>
        /// e.Id is the tapped hour and indexes castleDataStepsValues directly.
        /// </summary>
        private void OnNewHourTapped(object sender, Toolkit.CustomEventArgs e)
        {
            string information = "";

            if (AppState.Get.TimeFormat24)
            {
                // The 24-hour format gives "14:00" for hour 14; otherwise Toolkit.TimeConverter
                // formats the hour.
                information = e.Id.ToString() + ":00";
            }
            else
            {
                information = Toolkit.TimeConverter(e.Id);
            }

            /* Highlight best hour. */ 
            if (e.Id == castleDataStepsValues.IndexOf(castleDataStepsValues.Max()))
            {
                // IndexOf picks the first hour holding the maximum, so when hours tie only the
                // earliest one gets the star.
                information = "★ " + information;
            }

            // A zero-step hour replaces the whole text, star included; on a day with no steps,
            // hour 0 is the maximum but still shows this message.
            if (castleDataStepsValues[e.Id] == 0)
            {
                information = Resources.GetString(Resource.String.msg_no_activity_selected);
            }
            labelInformationType.Text = information;
        }

        /// <summary>
        /// Fills the per-hour lists for the day that lies dayIndex days before now, and sets
        /// labelProgress to that day's percent of goal.
        /// </summary>
        private void InitArraysForSelectedDay(int dayIndex)
        {
            hoursForDayArray = new List<ATHour>();

            DateTime thisDay = DateTime.Now.AddDays(-1 * dayIndex);

            DateTimeFormatInfo dateTimeInfo = DateTimeFormatInfo.CurrentInfo;
            Calendar cal = dateTimeInfo.Calendar;

            // Starts from 24 zero placeholders stamped with the target day's date fields, so hours
            // without records still appear.
            for (int i = 0; i < 24; i++)
            {
                hoursForDayArray.Add(new ATHour(0, 0, 0f, i, thisDay.Day, (int)thisDay.DayOfWeek, cal.GetWeekOfYear(thisDay, dateTimeInfo.CalendarWeekRule, dateTimeInfo.FirstDayOfWeek), thisDay.Month, thisDay.Year));
            }

            // Recorded hours with the same day, month and year replace the placeholder at their
            // hour, and if one hour appears twice the later entry wins. h.hour must lie in 0 to
            // 23.
            for (int i = 0; i < AppState.Get.HoursArray.Count; i++)
            {
                ATHour h = AppState.Get.HoursArray[i];
                if (h.day == thisDay.Day && h.month == thisDay.Month && h.year == thisDay.Year)
                    hoursForDayArray[h.hour] = h;                
            }

            // Every list has one slot per hour, so all of them line up by index with the chart.
            castleDataStepsValues = Enumerable.Repeat(0f, hoursForDayArray.Count).ToList();
            castleDataActiveTimeValues = Enumerable.Repeat(0f, hoursForDayArray.Count).ToList();

            castleDataSteps = Enumerable.Repeat("", hoursForDayArray.Count).ToList();
            castleDataActiveTime = Enumerable.Repeat("", hoursForDayArray.Count).ToList();
            castleDataDistance = Enumerable.Repeat("", hoursForDayArray.Count).ToList();
            castleDataCalories = Enumerable.Repeat("", hoursForDayArray.Count).ToList();
            castleDataBottomText = Enumerable.Repeat("", hoursForDayArray.Count).ToList();

            dailyProgress = 0;

            for (int i = 0; i < hoursForDayArray.Count; i++)
            {
                var hour = hoursForDayArray[i].hour;
                var stepCount = hoursForDayArray[i].steps;
                var time = hoursForDayArray[i].time;

                castleDataStepsValues[i] = stepCount;
                castleDataActiveTimeValues[i] = time;

                float distance = 0f;

                if (AppState.Get.MetricSystem)
                {
                    distance = Toolkit.DistanceFromSteps(stepCount);
                    castleDataBottomText[i] = (hour).ToString();
                }
                else
                {
                    distance = Toolkit.DistanceFromSteps(stepCount);
                    castleDataBottomText[i] = (hour).ToString();
                }

                float calories = Toolkit.CaloriesFromSteps(stepCount);

                dailyProgress += stepCount;

                castleDataSteps[i] = Toolkit.FormatNumberByRegion(this, stepCount, 0);
                castleDataDistance[i] = Toolkit.FormatNumberByRegion(this, (float)System.Math.Round(distance, 1), 0);
                castleDataCalories[i] = Toolkit.FormatNumberByRegion(this, (int)System.Math.Round(calories, 0), 0);
                castleDataActiveTime[i] = Toolkit.FormatNumberByRegion(this, (int)System.Math.Round(time, 0), 0);
            }

            // Integer percent of a seventh of the weekly target: 5000 steps against a weekly
            // target of 70000, which is 10000 a day, gives 50.
            dailyProgress = (dailyProgress * 100) / (AppState.Get.TargetWeeklySteps / 7);
            labelProgress.Text = string.Format("{0}%", dailyProgress);
        }

        /// <summary>
        /// Writes Today, Yesterday, or a short weekday with the date, putting the day before the
        /// month in metric mode and the month before the day otherwise.
        /// </summary>
        private void UpdateLabelGoalProgress(int dayIndex)
        {
            DateTime previousDay = DateTime.Now.AddDays(-1 * dayIndex);

            int day = previousDay.Day;
            int month = previousDay.Month;
            int year = previousDay.Year;
            // Takes the first three letters of the culture's weekday name, lowercases them, then
            // title-cases them, for example "Mon".
            string dayName = Thread.CurrentThread.CurrentCulture.DateTimeFormat.DayNames[(int)previousDay.DayOfWeek].Substring(0, 3).ToLower();
            dayName = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(dayName);

            if (dayIndex == 0)
            {
                labelGoalProgress.Text = Resources.GetString(Resource.String.msg_today);
            }
            else if (dayIndex == 1)
            {
                labelGoalProgress.Text = Resources.GetString(Resource.String.msg_yesterday);
            }
            else
            {
                // The year suffix is an apostrophe plus the last two digits of the year.
                string yearSuffix = "'" + year.ToString().Substring(2);
                // An index below the day of the year means the day is still in the current year,
                // so the suffix is dropped. On day 40, index 39 is the first of the year, while
                // index 40 falls in the previous year and keeps the suffix.
                if (dayIndex < DateTime.Now.DayOfYear)
                    yearSuffix = "";

                if (AppState.Get.MetricSystem)
                {
                    labelGoalProgress.Text = string.Format("{0} {1}/{2} {3}", dayName, day, month, yearSuffix);
                }
                else
                {
                    labelGoalProgress.Text = string.Format("{0} {1}/{2} {3}", dayName, month, day, yearSuffix);
                }
            }
        }

        /// <summary>
        /// An existing banner fades in over 500 ms; otherwise the container stays hidden until the
        /// ad loads.
        /// </summary>
        private void InitAdBanner()
        {
            Toolkit.Log("");
            AdContainer = FindViewById<LinearLayout>(Resource.Id.ads_container);

            if (adCreated)
            {
                AdContainer.Visibility = ViewStates.Visible;
                AdContainer.Animate().Alpha(1.0f).SetDuration(500);
            }
            else
            {
                BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.banner_ad_layout);

                AdContainer.Visibility = ViewStates.Invisible;
                AdContainer.Alpha = 0f;

                // When ads are paused this returns before adCreated is set, so a later call builds
                // the banner.
                if (AppState.Get.PauseAds)
                    return;

                bannerView = FindViewById<AdView>(Resource.Id.ad_view);
                ImageView adIcon = FindViewById<ImageView>(Resource.Id.icAd);

                var adRequest = new AdRequest.Builder().Build();
                bannerView.LoadAd(adRequest);

                // The listener fades the container in when the ad loads and hides it again if
                // loading fails.
                bannerView.AdListener = new AdListener(this);
                
                CustomAd customAd = new CustomAd(this);
                customAd.Initialize(ref adIcon);

                PlaceholderAd placeholderAd = FindViewById<PlaceholderAd>(Resource.Id.placeholderAd);
                // Both the placeholder and the ad icon open the purchase dialog.
                placeholderAd.Click += delegate
                {
                    Transactions transactions = new Transactions();
                    transactions.ShowPurchaseDialog(this);
                };

                adIcon.Click += delegate
                {
                    Transactions transactions = new Transactions();
                    transactions.ShowPurchaseDialog(this);
                };
                adCreated = true;
            }
        }
        /// <summary>
        /// Ad callbacks reach the views through the owning activity and post their changes with
        /// RunOnUiThread so they run on the UI thread.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            private ActivityHours main;
            public AdListener(ActivityHours innerMain)
            {
                this.main = innerMain;
            }

            public override void OnAdLoaded()
            {
                Toolkit.Log("ActivityHours.AdListener");
                base.OnAdLoaded();

                main.RunOnUiThread(() =>
                {
                    main.AdContainer.Visibility = ViewStates.Visible;
                    main.AdContainer.Animate().Alpha(1.0f).SetDuration(500);
                });
            }

            public override void OnAdFailedToLoad(int errorCode)
            {
                Toolkit.Log("ActivityHours.AdListener");
                main.RunOnUiThread(() =>
                {
                    main.AdContainer.Visibility = ViewStates.Invisible;
                    main.AdContainer.Alpha = 0f;
                });
            }
        }

    }

}
