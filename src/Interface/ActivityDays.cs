/*
 * Shows the step history as a horizontally scrolling row of bars drawn by CustomCastles, with a
 * weekly progress figure above it, and hands the user's choice back to the calling activity
 * through SetResult. OnResume builds parallel per-day lists from AppState.Get.DaysArray once per
 * instance, renders a first batch of 14 bars (or all of them when dayIndex is 14 or more), and
 * BindHandlers wires the scroll view, labels and touch. Reaching the left scroll limit rebuilds
 * the scroll view with every day, after which layout changes shift the scroll position by the
 * added width. OnPause and OnDestroy unbind the handlers, and free users also get an ad banner
 * that follows PauseAds and ResumeAds broadcasts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Gms.Ads;
using Android.Views;
using Android.Widget;
using Android.OS;

using ActivityTracker.Business;
using ActivityTracker.Engine;

namespace ActivityTracker.Interface
{
    [Activity(Label = "ActivityDays", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityDays : Activity, GestureDetector.IOnGestureListener
    {
        /// <summary>
        /// Read from the "Animate" extra on each full build and passed to CustomCastles; the full
        /// rebuild at the left limit always passes false instead.
        /// </summary>
        bool animateCastles = true;
        /// <summary>
        /// True until the left-limit rebuild has added all days; it picks the scroll rule in
        /// OnScrollViewLayoutChange and allows that rebuild to run only once.
        /// </summary>
        bool firstDataBatch = true;

        /// <summary>
        /// Passed unchanged to CustomCastles.Initialize along with visibleCastles.
        /// </summary>
        int castleType = 1;
        int visibleCastles = 7;

        /// <summary>
        /// Which value the bars' top labels show, cycling 1 to 3; UpdateInfoType maps 1, 2 and 3 to
        /// the steps, distance and calories header.
        /// </summary>
        int castleLabelTopType = 1;

        /// <summary>
        /// -1 means "not set yet", so OnResume reads the "DayIndex" extra; a value set earlier
        /// through the DayIndex property is kept.
        /// </summary>
        int dayIndex = -1;

        Toolkit.HiddenReference<GestureDetector> gestureDetector = null;

        RelativeLayout castleScrollViewContainer = null;

        CustomCastles customCastles = null;
        CastleScrollView castleScrollView = null;
        LinearLayout layout = null;

        LayoutInflater inflater = null;
        View rowView = null;

        /// <summary>
        /// Width of the bar view before the full rebuild, so the scroll position can be shifted by
        /// exactly the width that was added.
        /// </summary>
        int previousContentWidth = 0;
        /// <summary>
        /// Set in OnPause and read in OnResume, so the data and views are built once and later
        /// resumes only rebind handlers.
        /// </summary>
        bool movedToNewActivity = false;

        /// <summary>
        /// Parallel lists with one slot per DaysArray entry; slot i of each list describes the same
        /// day, ordered so the last slot holds today.
        /// </summary>
        List<float> castleDataValues = null;
        List<string> castleDataSteps = null;
        List<string> castleDataDistance = null;
        List<string> castleDataCalories = null;
        List<string> castleDataBottomText = null;

        /// <summary>
        /// Days from the culture's first weekday through today, counted modulo 7, handed to
        /// CustomCastles.
        /// </summary>
        int separatorOffset = 0;
        /// <summary>
        /// Daily goal as a whole number: the weekly target divided by 7 with integer division, e.g.
        /// 70000 gives 10000 and 69999 gives 9999.
        /// </summary>
        int targetDailySteps;

        ProgressBar progressBar = null;

        LinearLayout alertDialogContainer = null;
        AlertDialog alertDialog = null;

        ImageView buttonClose = null;

        TextView labelTitle = null;
        TextView labelInformationType = null;
        TextView labelProgressTitle = null;
        TextView labelProgress = null;

        AdView bannerView = null;

        bool adCreated = false;

        BroadcastCenter broadcastReceiver = null;

        public int DayIndex
        {
            get { return dayIndex; }
            set { dayIndex = value; }
        }

        public RelativeLayout BannerAdLayout
        {
            get;
            set;
        }
        public LinearLayout AdContainer
        {
            get;
            set;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Toolkit.Log("ActivityDays");

            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_days);

            // Turns on hardware acceleration for this window before the views are drawn.
            this.Window.SetFlags(WindowManagerFlags.HardwareAccelerated, WindowManagerFlags.HardwareAccelerated);

            gestureDetector = new Toolkit.HiddenReference<GestureDetector>();
            gestureDetector.Value = new GestureDetector(this, this);

            // Free users get the ad banner and a receiver for ad pause and resume broadcasts; pro
            // users get the ad area cleared and no receiver, so OnDestroy skips unregistering.
            if (!AppState.Get.ProVersion)
            {
                InitAdBanner();

                broadcastReceiver = new BroadcastCenter();
                RegisterReceiver(broadcastReceiver, new IntentFilter("PauseAds"));
                // On a pause broadcast the ads are hidden; if the user has become pro meanwhile,
                // the data container also gets the same layout change the pro branch below
                // applies.
                broadcastReceiver.PauseAdsReceived += (sender, e) =>
                {
                    Toolkit.Log("ActivityDays.PauseAds");

                    if (AppState.Get.ProVersion)
                    {
                        LinearLayout dataContainer = FindViewById<LinearLayout>(Resource.Id.dataContainer);
                        LinearLayout.LayoutParams dataContainerLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0);

                        dataContainer.LayoutParameters = dataContainerLayoutParams;
                    }

                    AdContainer.Visibility = ViewStates.Invisible;
                    AdContainer.Alpha = 0.0f;
                };

                RegisterReceiver(broadcastReceiver, new IntentFilter("ResumeAds"));

                broadcastReceiver.ResumeAdsReceived += (sender, e) =>
                {
                    Toolkit.Log("ActivityDays.ResumeAds");

                    // InitAdBanner only fades the container back in when an ad was already
                    // created; otherwise it tries to create one now.
                    InitAdBanner();
                };
            }
            else
            {
                LinearLayout dataContainer = FindViewById<LinearLayout>(Resource.Id.dataContainer);
                LinearLayout.LayoutParams dataContainerLayoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0);

                dataContainer.LayoutParameters = dataContainerLayoutParams;

                BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.bannerAdLayout);
                BannerAdLayout.RemoveAllViews();
            }
        }

        protected override void OnResume()
        {
            Toolkit.Log("ActivityDays");

            base.OnResume();

            // After a pause, the views built earlier are still in place, so only the handlers that
            // OnPause removed are reattached.
            if (movedToNewActivity)
            {
                BindHandlers();

                return;
            }

            if (dayIndex == -1)
            {
                // The launching intent must carry "DayIndex" and "Animate" extras whose text
                // parses as an int and a bool; parsing throws otherwise.
                dayIndex = int.Parse(this.Intent.GetSerializableExtra("DayIndex").ToString());
            }

            animateCastles = bool.Parse(this.Intent.GetSerializableExtra("Animate").ToString());

            BitmapFactory.Options options = new BitmapFactory.Options();
            // Keeps the icon sheet at its pixel size instead of density-scaling it, so the crop
            // offsets below match the sheet's grid.
            options.InScaled = false;

            Bitmap iconsBitmap = Toolkit.GetIconsBitmap(this, options);

            // Rounded density picks whole-pixel icon cells, e.g. density 2.625 rounds to 3, giving
            // 90-pixel squares.
            float densityFactor = (float)Math.Round(Resources.DisplayMetrics.Density);

            // 30 is the actual icon size (square) from our icon pack
            float iconSize = 30 * densityFactor;

            buttonClose = FindViewById<ImageView>(Resource.Id.buttonClose);
            // Crops the close icon from column 1, row 0 of the sheet; with 90-pixel cells that is
            // x 90, y 0, 90 by 90.
            buttonClose.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(1 * iconSize), (int)(0 * iconSize), (int)iconSize, (int)iconSize));
            buttonClose.Click += (a, b) =>
            {
                // Finishing without SetResult returns no choice to the caller.
                Finish();
            };

            progressBar = new ProgressBar(this);
            progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            progressBar.Indeterminate = true;

            alertDialogContainer = new LinearLayout(this);
            alertDialogContainer.AddView(progressBar);

            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(this);
            alertDialogBuilder.SetTitle("ActivityTracker");
            alertDialogBuilder.SetMessage(Resources.GetString(Resource.String.alert_dialog_loading_steps_message_id));
            alertDialogBuilder.SetView(alertDialogContainer);

            alertDialog = alertDialogBuilder.Create();
            
            // Counts today's position in the culture's week, 1-based, e.g. Wednesday (3) with a
            // Sunday-first culture (0) gives 4 and with a Monday-first culture (1) gives 3.
            separatorOffset = ((int)System.DateTime.Now.DayOfWeek + 1) - ((int)System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
            // Sunday (0) in a Monday-first culture gives 0, which becomes 7 here.
            if (separatorOffset <= 0)
            {
                separatorOffset += 7;
            }

            // A full week maps to 0, e.g. Saturday in a Sunday-first culture gives 7 and then 0,
            // as does the Sunday case above.
            separatorOffset = separatorOffset % 7;

            castleDataValues = Enumerable.Repeat(0f, AppState.Get.DaysArray.Count).ToList();
            castleDataSteps = Enumerable.Repeat("", AppState.Get.DaysArray.Count).ToList();
            castleDataDistance = Enumerable.Repeat("", AppState.Get.DaysArray.Count).ToList();
            castleDataCalories = Enumerable.Repeat("", AppState.Get.DaysArray.Count).ToList();
            castleDataBottomText = Enumerable.Repeat("", AppState.Get.DaysArray.Count).ToList();

            targetDailySteps = AppState.Get.TargetWeeklySteps / 7;

            float progressPercentage = 0.0f;

            for (int i = 0; i < AppState.Get.DaysArray.Count; i++)
            {
                // Slot i reads DaysArray from the end, so slot 0 takes the last entry and the
                // final slot takes entry 0.
                int index = AppState.Get.DaysArray.Count - i - 1;

                ATDay currentDay = AppState.Get.DaysArray[index];
                int currentSteps = currentDay.steps;

                // The final slot uses the live TodayStepsCount instead of the stored step count
                // for that entry.
                if (i == AppState.Get.DaysArray.Count - 1)
                {
                    currentSteps = AppState.Get.TodayStepsCount;
                }

                // Sums only the days from the culture's first weekday through today. Example: with
                // 30 days on a Wednesday (3) and a Sunday-first culture (0), the slots i = 26..29
                // are summed, which is four days; with a Monday-first culture, three.
                if (i >= AppState.Get.DaysArray.Count - ((int)System.DateTime.Now.DayOfWeek - (int)System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7 - 1)
                {
                    progressPercentage += currentSteps;
                }

                // Float division against the daily goal, e.g. 5000 steps with a 10000 goal gives
                // 0.5; a goal of 0 gives infinity or NaN rather than an exception.
                castleDataValues[i] = (float)currentSteps / targetDailySteps;

                castleDataSteps[i] = Toolkit.FormatNumberByRegion(this, currentSteps);
                // Distance is rounded to one decimal and calories to a whole number before
                // formatting for the user's region.
                castleDataDistance[i] = Toolkit.FormatNumberByRegion(this, (float)System.Math.Round(Toolkit.DistanceFromSteps(currentSteps), 1));
                castleDataCalories[i] = Toolkit.FormatNumberByRegion(this, (int)Math.Round(Toolkit.CaloriesFromSteps(currentSteps)));

                // Metric users get day/month labels, others month/day.
                if (AppState.Get.MetricSystem)
                {
                    castleDataBottomText[i] = string.Format("{0}/{1}", currentDay.day, currentDay.month);
                }
                else
                {
                    castleDataBottomText[i] = string.Format("{0}/{1}", currentDay.month, currentDay.day);
                }
            }

            // Turns the summed week's steps into a percentage of the weekly target, e.g. 35000 of
            // 70000 gives 50; it is rounded to a whole number before display.
            progressPercentage = (progressPercentage * 100) / AppState.Get.TargetWeeklySteps;

            labelTitle = FindViewById<TextView>(Resource.Id.labelTitle);
            labelInformationType = FindViewById<TextView>(Resource.Id.labelInformationType);
            labelProgressTitle = FindViewById<TextView>(Resource.Id.labelProgressTitle);
            labelProgress = FindViewById<TextView>(Resource.Id.labelProgress);

            labelTitle.Text = Resources.GetString(Resource.String.history_label);
            labelTitle.Typeface = Toolkit.AvenirDemiBoldFont(this);
            labelTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 25.0f);
            labelTitle.SetTextColor(Android.Graphics.Color.White);

            labelInformationType.Text = Resources.GetString(Resource.String.steps_label);
            labelInformationType.Typeface = Toolkit.AvenirMediumFont(this);
            labelInformationType.SetTextSize(Android.Util.ComplexUnitType.Sp, 20.0f);
            labelInformationType.SetTextColor(Android.Graphics.Color.White);

            labelProgressTitle.Text = Resources.GetString(Resource.String.weekly_progress_label);
            labelProgressTitle.Typeface = Toolkit.AvenirMediumFont(this);
            labelProgressTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 22.0f);
            labelProgressTitle.SetTextColor(Android.Graphics.Color.White);

            int weeklyPercentage = (int)Math.Round(progressPercentage);

            labelProgress.Text = string.Format("{0}%", weeklyPercentage);
            labelProgress.Typeface = Toolkit.AvenirMediumFont(this);
            labelProgress.SetTextSize(Android.Util.ComplexUnitType.Sp, 22.0f);
            labelProgress.SetTextColor(Android.Graphics.Color.White);

            GenerateScrollView();

            inflater = LayoutInflater;
            rowView = inflater.Inflate(Resource.Layout.castles, null);

            // Only 14 bars are rendered at first when dayIndex is under 14; otherwise all days are
            // rendered at once.
            GenerateCastles(castleScrollView, layout, inflater, rowView, separatorOffset, dayIndex < 14 ? 14 : AppState.Get.DaysArray.Count, animateCastles);

            movedToNewActivity = false;

            BindHandlers();
        }

        protected override void OnPause()
        {
            Toolkit.Log("ActivityDays");

            base.OnPause();

            // Makes the next OnResume skip the rebuild and only rebind handlers.
            movedToNewActivity = true;

            UnbindHandlers();
        }

        protected override void OnDestroy()
        {
            Toolkit.Log("ActivityDays");

            UnbindHandlers();

            if (broadcastReceiver != null)
            {
                UnregisterReceiver(broadcastReceiver);
            }

            base.OnDestroy();
        }

        public bool OnDown(MotionEvent e)
        {
            return true;
        }
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            return false;
        }
        /// <summary>
        /// A long press returns the pressed day to the caller. ActivityType.Hours asks it to open
        /// that day's hours.
        /// </summary>
        public void OnLongPress(MotionEvent e)
        {
            // Maps the press's x position to a bar index through CustomCastles.
            int index = customCastles.GetCastleIdex(e.GetX());
            // A press where no bar is does nothing.
            if (index < 0 || index >= AppState.Get.DaysArray.Count)
                return;

            Intent intent = new Intent();
            // The caller receives ActivityType.Hours and the pressed bar's index, then this
            // activity closes.
            intent.PutExtra("ActivityType", (int)ActivityType.Hours);
            intent.PutExtra("DayIndex", index);
            SetResult(Result.Ok, intent);

            Finish();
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
        /// Replaces whatever scroll view the container held with a new CastleScrollView wrapping an
        /// empty horizontal LinearLayout; the fields castleScrollView and layout then point to the
        /// new pair, so handlers bound to the old pair must be removed first.
        /// </summary>
        private void GenerateScrollView()
        {
            if (castleScrollViewContainer == null)
            {
                castleScrollViewContainer = FindViewById<RelativeLayout>(Resource.Id.castleScrollViewContainer);
            }

            castleScrollViewContainer.RemoveAllViews();

            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            layout = new LinearLayout(this);
            layout.LayoutParameters = layoutParams;
            layout.Orientation = Android.Widget.Orientation.Horizontal;

            RelativeLayout.LayoutParams relativeLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            castleScrollView = new CastleScrollView(this);

            castleScrollView.LayoutParameters = relativeLayoutParams;
            castleScrollView.VerticalFadingEdgeEnabled = false;
            castleScrollView.HorizontalScrollBarEnabled = false;

            castleScrollViewContainer.AddView(castleScrollView);
            castleScrollView.AddView(layout);
        }
        
        /// <summary>
        /// Looks up CustomCastles inside rowView, initializes it with the shared data lists and
        /// renders renderedCastlesCount bars, then adds rowView to the given layout.
        /// </summary>
        private void GenerateCastles(CastleScrollView castleScrollView, LinearLayout layout, LayoutInflater inflater, View rowView, int separatorOffset, int renderedCastlesCount, bool animate = true)
        {
            layout.RemoveAllViews();

            customCastles = rowView.FindViewById<CustomCastles>(Resource.Id.customCastles);
            customCastles.Initialize(Resources.DisplayMetrics, castleDataValues, castleDataSteps, castleDataDistance, castleDataCalories, castleDataBottomText, castleType, visibleCastles, targetDailySteps, /* hasGoalGuideline */ true, 7, separatorOffset, renderedCastlesCount, animate);

            layout.AddView(rowView);
        }

        private void BindHandlers()
        {
            castleScrollView.ScrollReachedLeftLimit += OnScrollReachedLeftLimit;

            labelProgressTitle.Click += OnLabelProgressClick;
            labelProgress.Click += OnLabelProgressClick;
            
            castleScrollView.LayoutChange += OnScrollViewLayoutChange;
            castleScrollView.ScrollChanged += OnScrollChanged;

            // The touch handler goes on the scroll view when there are fewer than 7 days and on
            // the inner layout otherwise; UnbindHandlers repeats the same test, so it detaches
            // from the same view.
            if (castleDataValues.Count < 7)
            {
                castleScrollView.Touch += OnCustomCastlesTouch;
            }
            else
            {
                layout.Touch += OnCustomCastlesTouch;
            }
        }

        /// <summary>
        /// Must mirror BindHandlers exactly, since each rebind adds another subscription and
        /// duplicates would fire the handlers more than once.
        /// </summary>
        private void UnbindHandlers()
        {
            castleScrollView.ScrollReachedLeftLimit -= OnScrollReachedLeftLimit;

            labelProgressTitle.Click -= OnLabelProgressClick;
            labelProgress.Click -= OnLabelProgressClick;

            castleScrollView.LayoutChange -= OnScrollViewLayoutChange;
            castleScrollView.ScrollChanged -= OnScrollChanged;

            if (castleDataValues.Count < 7)
            {
                castleScrollView.Touch -= OnCustomCastlesTouch;
            }
            else
            {
                layout.Touch -= OnCustomCastlesTouch;
            }
        }

        /// <summary>
        /// ActivityType.Weeks tells the caller the weekly progress labels were tapped.
        /// </summary>
        private void OnLabelProgressClick(object sender, EventArgs e)
        {
            Intent intent = new Intent();
            intent.PutExtra("ActivityType", (int)ActivityType.Weeks);
            SetResult(Result.Ok, intent);

            Finish();
        }

        /// <summary>
        /// Runs on every layout of the scroll view, so the scroll position is reapplied each time
        /// the content is laid out.
        /// </summary>
        private void OnScrollViewLayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            if (firstDataBatch)
            {
                // In the first batch, a dayIndex under 7 scrolls to the far right end; any other
                // day scrolls so its bar's x position is at the left edge.
                if (dayIndex < 7)
                {
                    castleScrollView.FullScroll(FocusSearchDirection.Right);
                } else
                {
                    castleScrollView.ScrollTo(customCastles.GetCastleXPos(dayIndex), 0);
                }
            }
            else
            {
                // After the full rebuild, scrolls by the width the rebuild added, e.g. 1400 pixels
                // before and 3000 after gives ScrollX 1600.
                castleScrollView.ScrollX = customCastles.Width - previousContentWidth;
            }
        }

        private void OnScrollChanged(object sender, EventArgs e)
        {
        }

        private void OnScrollReachedLeftLimit(object sender, EventArgs e)
        {
            Toolkit.Log("Max Left");

            // With 14 days or fewer the first batch already holds every day, so there is nothing
            // more to load.
            if (castleDataValues.Count <= 14)
            {
                return;
            }

            if (firstDataBatch)
            {
                // Handlers are detached before GenerateScrollView replaces the scroll view and
                // layout they are bound to.
                UnbindHandlers();

                // Taken before the rebuild, while customCastles still refers to the old view.
                previousContentWidth = customCastles.Width;

                // A fresh row is inflated because the old rowView still has the old layout as its
                // parent, and Android refuses to add a view that already has one.
                rowView = inflater.Inflate(Resource.Layout.castles, null);

                // The header goes back to steps, matching the first label type.
                castleLabelTopType = 1;
                UpdateInfoType();

                GenerateScrollView();
                GenerateCastles(castleScrollView, layout, inflater, rowView, separatorOffset, castleDataValues.Count, false);

                // Cleared before BindHandlers, so the layout change that follows uses the
                // width-offset rule and this rebuild cannot run again.
                firstDataBatch = false;

                BindHandlers();
            }
        }

        private void OnCustomCastlesTouch(object sender, View.TouchEventArgs e)
        {
            switch (e.Event.Action)
            {
                // Each touch that ends with Up advances the top label 1, 2, 3, then back to 1,
                // updating both the header and the bars.
                case MotionEventActions.Up:
                    castleLabelTopType++;
                    if (castleLabelTopType > 3)
                    {
                        castleLabelTopType = 1;
                    }

                    UpdateInfoType();

                    customCastles.UpdateTopLabelType(castleLabelTopType);

                    break;
                case MotionEventActions.Move:
                    break;
            }

            try
            {
                // Every event is also fed to the gesture detector so a long press can be
                // recognized; any exception it throws is logged and swallowed.
                gestureDetector.Value.OnTouchEvent(e.Event);
            } catch (Exception ex)
            {
                Toolkit.Log(string.Format("Exception in ActivityDays.OnCustomCastlesTouch with exception message: {0}", ex));
            }
        }

        private void UpdateInfoType()
        {
            switch (castleLabelTopType)
            {
                case 1:
                    labelInformationType.Text = Resources.GetString(Resource.String.steps_label);
                    break;
                case 2:
                    labelInformationType.Text = Resources.GetString(Resource.String.distance_label);
                    break;
                case 3:
                    labelInformationType.Text = Resources.GetString(Resource.String.calories_label);
                    break;
            }
        }

        /// <summary>
        /// Called from OnCreate and on each ResumeAds broadcast. The first successful call loads an
        /// ad and wires the banners; later calls only fade the container back in over 500 ms.
        /// </summary>
        private void InitAdBanner()
        {
            Toolkit.Log("");

            AdContainer = FindViewById<LinearLayout>(Resource.Id.addContainer);

            if (adCreated)
            {
                AdContainer.Visibility = ViewStates.Visible;
                AdContainer.Animate().Alpha(1.0f).SetDuration(500);

                return;
            }

            BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.bannerAdLayout);

            // The container stays hidden and transparent until AdListener reports a loaded ad.
            AdContainer.Visibility = ViewStates.Invisible;
            AdContainer.Alpha = 0.0f;

            // While ads are paused nothing is loaded and adCreated stays false, so a later call
            // tries again.
            if (AppState.Get.PauseAds)
            {
                return;
            }

            bannerView = FindViewById<AdView>(Resource.Id.bannerView);
            var customBanner = FindViewById<ImageView>(Resource.Id.customBanner);

            var adRequest = new AdRequest.Builder()
                .Build();

            bannerView.LoadAd(adRequest);
            bannerView.AdListener = new AdListener(this);
            
            CustomAd customAd = new CustomAd(this);
            customAd.Initialize(ref customBanner);

            PlaceholderAd placeholderAd = FindViewById<PlaceholderAd>(Resource.Id.placeholderAd);
            // Tapping the placeholder or the custom banner opens the purchase dialog.
            placeholderAd.Click += (a, b) =>
            {
                Transactions transactions = new Transactions();
                transactions.ShowPurchaseDialog(this);
            };

            customBanner.Click += (a, b) =>
            {
                Transactions transactions = new Transactions();
                transactions.ShowPurchaseDialog(this);
            };

            adCreated = true;
        }

        /// <summary>
        /// Receives the banner's load results and shows or hides the activity's ad container on the
        /// UI thread.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            private ActivityDays main;

            public AdListener(ActivityDays innerMain)
            {
                main = innerMain;
            }

            public override void OnAdLoaded()
            {
                Toolkit.Log("ActivityDays.AdListener");

                base.OnAdLoaded();

                main.RunOnUiThread(() =>
                {
                    // A loaded ad makes the container visible and fades it from transparent to
                    // opaque over 500 ms.
                    main.AdContainer.Visibility = ViewStates.Visible;
                    main.AdContainer.Animate().Alpha(1.0f).SetDuration(500);
                });
            }

            public override void OnAdFailedToLoad(int errorCode)
            {
                Toolkit.Log("ActivityDays.AdListener");

                main.RunOnUiThread(() =>
                {
                    // A failed load keeps the container hidden and transparent.
                    main.AdContainer.Visibility = ViewStates.Invisible;
                    main.AdContainer.Alpha = 0.0f;
                });
            }
        }
    }
}
