/*
 * Runs the app's main screen: a wheel with one day's steps and active time, a row of seven weekly
 * progress circles, day navigation, a side menu, and either a banner ad area or a collapsed
 * header. OnCreate starts the motion service, renews the activity-recognition subscription,
 * registers one BroadcastCenter for many actions, and forwards setting changes through Binder to
 * the bound service. OnStart builds the views once and binds to the service, and OnResume detects
 * a change of calendar day. wheelDayIndex (0 = today, larger = older entries in
 * AppState.Get.DaysArray) is the shared state that GoToNewDay moves and RefreshInterface redraws
 * from. Child screens return through OnActivityResult by request code, and one-shot System.Timers
 * timers all feed OnTimedEvent, which moves UI work onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Location;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using ActivityTracker.Business;
using ActivityTracker.Engine;
using Uri = Android.Net.Uri;

namespace ActivityTracker.Interface
{
    /// <summary>
    /// Acts as its own touch listener and gesture listener, so touches on the main layout reach the
    /// swipe detector. The sensor-listener members only log or do nothing. SingleTop launch mode
    /// means an instance already at the top of the task is reused instead of a second one being
    /// stacked.
    /// </summary>
    [Activity(Label = "ActivityTracker", Theme = "@style/MainActivityTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public class ActivityMain : Android.Support.V7.App.AppCompatActivity, 
        View.IOnTouchListener, GestureDetector.IOnGestureListener, ISensorEventListener
    {
        /// <summary>
        /// Passed to RequestPermissions and matched in OnRequestPermissionsResult. That callback is
        /// separate from OnActivityResult, so these values can equal the StartActivityForResult
        /// codes without clashing.
        /// </summary>
        public static readonly int REQUEST_CODE_BODYSENSORS_PERMISSION = 0;
        public static readonly int REQUEST_CODE_READ_WRITE_STORAGE_PERMISSION = 1;

        /// <summary>
        /// Created anew in OnStart whenever the activity is not bound, and handed back to
        /// UnbindService in OnStop, so the same instance must be kept between the two calls.
        /// </summary>
        private MotionServiceConnection serviceConnection;
        /// <summary>
        /// The constructor counts launches on it, RefreshInterface flags it on high-step days, and
        /// timerReviewShowup pings it.
        /// </summary>
        private ReviewRequest reviewRequest = new ReviewRequest();

        /// <summary>
        /// A single receiver is registered for every action in OnCreate and unregistered once in
        /// OnDestroy. Its C# events are wired to handlers right after registration.
        /// </summary>
        BroadcastCenter broadcastReceiver;

        /// <summary>
        /// Created lazily by whichever of the two subscription methods runs first. OnCreate calls
        /// the remove method first.
        /// </summary>
        private ActivityRecognitionClient activityRecognitionClient;
        /// <summary>
        /// Rebuilt in OnResume unless the activity is returning from a child screen. OnTouch and
        /// OnTouchEvent feed every event to it for fling detection.
        /// </summary>
        private Toolkit.HiddenReference<GestureDetector> gestureDetector;
        /// <summary>
        /// Uses Toolkit.SingleTapConfirm, so OnTouch can tell a confirmed single tap on the wheel
        /// apart from the start of a swipe.
        /// </summary>
        private Toolkit.HiddenReference<GestureDetector> singleTapDetector;

        /// <summary>
        /// Both thresholds are compared in OnFling. The distance is in pixels and the velocity in
        /// pixels per second, as reported by GestureDetector.
        /// </summary>
        private int swipeDistanceThreshold = 100;
        private int swipeVelocityThreshold = 100;

        private DrawerLayout drawerLayout;
        private Android.Support.Design.Widget.NavigationView navigationView;
        private LinearLayout mainActivityLayout;
        private RelativeLayout dayLayout;
        private TextView labelCurrentDay;
        private Button buttonNextDay;
        private Button buttonPrevDay;
        private CustomWheelLayout wheelContainer;
        private RelativeLayout containerBackButton;
        private Button buttonBackToFirstDay;
        private TextView labelBackToFirstDay;
        private RelativeLayout customCirclesContainer;
        private View circlesLayout;
        private CustomCircles customCircles;
        private ImageView buttonSettings;
        private ImageView buttonMenu;
        private ListView listMenu;

        /// <summary>
        /// Sprite sheet of square icon cells. Each icon is cut out with Bitmap.CreateBitmap at
        /// column and row multiples of icons_size.
        /// </summary>
        private Bitmap iconsBitmap;

        /// <summary>
        /// Given in scaled units and multiplied by ScaledDensity to become dayLayout's bottom
        /// margin. OnCreate overwrites the default according to the screen aspect ratio and pro
        /// status.
        /// </summary>
        private int wheelTopMargin = 50;
        /// <summary>
        /// Set at the end of InitInterface. Until then GoToNewDay and RefreshInterface return at
        /// once, because the views they touch do not exist yet.
        /// </summary>
        private bool isInterfaceInitialized;
        /// <summary>
        /// OnStart builds the views only while this is true. OnResume clears it, so later starts
        /// skip view creation and instead restart the motion service.
        /// </summary>
        private bool firstTimeActive = true;
        /// <summary>
        /// Set just before a child screen is opened. The next OnResume then keeps the existing
        /// gesture detectors and clears the flag.
        /// </summary>
        private bool movedToNewActivity;
        /// <summary>
        /// Stays true until the first RefreshInterface completes. InitInterface uses it to refresh
        /// straight away if stored data has already loaded.
        /// </summary>
        private bool shouldRefreshInterface = true;
        /// <summary>
        /// Circle values currently on screen. They are passed with the new values to
        /// customCircles.Update and then replaced by a copy of the new list.
        /// </summary>
        private List<float> prevCircleValues;
        private string textToday;
        private string textYesterday;

        /// <summary>
        /// Index into AppState.Get.DaysArray: 0 is today, 1 is yesterday, and Count - 1 is the
        /// oldest entry. GoToNewDay keeps it within that range when stepping.
        /// </summary>
        private int wheelDayIndex;

        /// <summary>
        /// Its PopulateInternalArrays is called from OnResume after a day change, before the screen
        /// is refreshed.
        /// </summary>
        private ActivityTracker.Engine.Engine engine = new ActivityTracker.Engine.Engine(15.0f);

        private AdView bannerView;
        /// <summary>
        /// All of these timers are one-shot (AutoReset false) and share OnTimedEvent, which tells
        /// them apart by reference.
        /// </summary>
        private System.Timers.Timer timerAdShowup;
        private System.Timers.Timer timerAdClosed;
        private bool adCreated;

        /// <summary>
        /// Date string of the last OnResume, built as year-month-day with two-digit month and day.
        /// It is null before the first resume, so the first resume always runs the day-change
        /// check.
        /// </summary>
        private string lastActiveDate;
        private System.Timers.Timer timerReviewShowup;
        private System.Timers.Timer timerHelpAccuracy;
        
        /// <summary>
        /// The broadcast handlers in OnCreate read Binder.MotionService with no null check, so they
        /// rely on the service being bound when those broadcasts arrive.
        /// </summary>
        private MotionServiceBinder binder;

        /// <summary>
        /// OnStart binds only while this is false, and OnStop unbinds only while it is true and
        /// then resets it.
        /// </summary>
        public bool IsBound { get; set; }
        public RelativeLayout BannerAdLayout { get; set; }
        public LinearLayout AdContainer { get; set; }
        public MotionServiceBinder Binder { get => binder; set { binder = value; } }

        #region CONSTRUCTORS
        /// <summary>
        /// Runs once for each activity instance, so AppLaunchCounter counts constructions of this
        /// screen. OnCreate reacts to counter values 1, 3 and 7.
        /// </summary>
        public ActivityMain()
        {
            Toolkit.Log("ActivityMain");

            ++AppState.Get.AppLaunchCounter;
            Toolkit.Log(string.Format("AppLaunchCounter: {0}", AppState.Get.AppLaunchCounter));
            // The threshold is set before SignalLaunch so that this launch is counted against the
            // ten-launch rule.
            reviewRequest.ShowAfterLaunches = 10;
            reviewRequest.SignalLaunch();
        }
        #endregion

        #region LIFECYCLE
        /// <summary>
        /// The order matters. SetContentView must precede every FindViewById call below, and the
        /// receiver must exist before the ad branch registers PauseAds and ResumeAds on it.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            Toolkit.Log("ActivityMain");

            base.OnCreate(savedInstanceState);

            // Builds a culture such as "en-US" from the Java default locale. It is applied to both
            // the UI culture and the thread culture, so day names in GoToNewDay and week rules in
            // UpdateCircles follow the device locale.
            var ci = new System.Globalization.CultureInfo(Java.Util.Locale.Default.Language + "-" + Java.Util.Locale.Default.Country);
            System.Globalization.CultureInfo.CurrentUICulture = ci;
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;

            StartMotionService();

            // Removing before requesting means the subscription tied to the pending intent
            // (request code 101) is replaced rather than requested again on top of itself.
            RemoveActivityRecognitionSubscription();
            CreateActivityRecognitionSubscription();

            SetContentView(Resource.Layout.ActivityMain);
            GetPermissions();

            broadcastReceiver = new BroadcastCenter();

            RegisterReceiver(broadcastReceiver, new IntentFilter("RefreshInterface"));
            RegisterReceiver(broadcastReceiver, new IntentFilter("AppMainNotificationSetting"));
            RegisterReceiver(broadcastReceiver, new IntentFilter("AppNotificationSetting"));
            RegisterReceiver(broadcastReceiver, new IntentFilter("AccelerometerSensitivitySetting"));
            RegisterReceiver(broadcastReceiver, new IntentFilter("UseAccelerometerSetting"));
            RegisterReceiver(broadcastReceiver, new IntentFilter("WidgetSetting"));
            RegisterReceiver(broadcastReceiver, new IntentFilter("WeeklyNotificationAlarm"));

            // Each setting broadcast is passed to the corresponding reset or update method on the
            // running MotionService.
            broadcastReceiver.AppMainNotificationSettingChanged += (sender, e) => { 
                Binder.MotionService.ResetOngoingNotification();
            }; 
            broadcastReceiver.AppNotificationSettingChanged += (sender, e) => Binder.MotionService.ResetAlarmNotifications(); 
            broadcastReceiver.WidgetSettingsChanged += (sender, e) => Binder.MotionService.UpdateWidget(); 
            broadcastReceiver.AccelerometerSensitivityChanged += (sender, e) => Binder.MotionService.ResetSensorListeners(); 
            broadcastReceiver.UseAccelerometerSettingChanged += (sender, e) => Binder.MotionService.ResetSensorListeners(); 
            // A refresh broadcast always redraws today, because RefreshInterface defaults to day
            // index 0.
            broadcastReceiver.RefreshRequestReceived += (sender, e) => RefreshInterface(); 
            broadcastReceiver.WeeklyNotificationReceived += (sender, e) => { ShowWeekOverview(); };

            // On the first launch only, the tutorial opens with request code 6.
            if(AppState.Get.AppLaunchCounter == 1)
            {
                Intent i = new Intent(this, typeof(ActivityTutorial));
                this.StartActivityForResult(i, 6);
            }

            // On the third and seventh launches, the accuracy help alert appears five seconds
            // after creation through OnTimedEvent.
            if(AppState.Get.AppLaunchCounter == 3 || AppState.Get.AppLaunchCounter == 7)
            {
                timerHelpAccuracy = new System.Timers.Timer();
                timerHelpAccuracy.Interval = 5000;
                timerHelpAccuracy.Elapsed += OnTimedEvent;
                timerHelpAccuracy.AutoReset = false;
                timerHelpAccuracy.Enabled = true;
            }

            // BANNER AND LAYOUT
            Point deviceSize = new Point();
            // The ratio is height over width in real pixels. For example, 2340 by 1080 gives about
            // 2.17, which is taller than 16/9 (about 1.78).
            this.WindowManager.DefaultDisplay.GetRealSize(deviceSize);
            Toolkit.Log(string.Format("deviceSize.X: {0} x deviceSize.Y: {1}", deviceSize.X, deviceSize.Y));
            float deviceAspectRatio = (float)deviceSize.Y / (float)deviceSize.X;
            Toolkit.Log(string.Format("deviceAspectRatio: {0}", deviceAspectRatio));

            // Free version: screens shorter than 16/9 get no margin above the wheel, and 16/9 or
            // taller get 10. The ad container starts invisible and transparent until an ad loads.
            if (!AppState.Get.ProVersion)
            {
                Display display = this.WindowManager.DefaultDisplay;
                Point size = new Point();
                display.GetRealSize(size);
                
                var aspectRatio = (float)size.Y / (float)size.X;
                if (aspectRatio < (16f / 9f))
                {
                    wheelTopMargin = 0;
                }
                else if (aspectRatio == (16f / 9f))
                {
                    wheelTopMargin = 10;
                }
                else if (aspectRatio > (16f / 9f))
                {
                    wheelTopMargin = 10;
                }

                this.BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.BannerAdLayout);
                AdContainer = FindViewById<LinearLayout>(Resource.Id.adContainer);
                AdContainer.Visibility = ViewStates.Invisible;
                AdContainer.Alpha = 0.0f;

                // Both the remove-ad placeholder and the main house ad open the purchase dialog.
                PlaceholderAd buttonAdRemove = FindViewById<PlaceholderAd>(Resource.Id.buttonAdRemove);
                buttonAdRemove.Click += delegate
                {
                    Transactions TheTransactions = new Transactions();
                    TheTransactions.ShowPurchaseDialog(this);
                };

                bannerView = FindViewById<AdView>(Resource.Id.bannerView);

                var image = FindViewById<ImageView>(Resource.Id.buttonAdMain);
                CustomAd AdMain = new CustomAd(this);
                AdMain.Initialize(ref image);

                image.Click += delegate
                {
                    Transactions TheTransactions = new Transactions();
                    TheTransactions.ShowPurchaseDialog(this);
                };
                
                // The banner request is held back five seconds. OnTimedEvent then calls
                // InitAdBanner on the UI thread.
                timerAdShowup = new System.Timers.Timer();
                timerAdShowup.Interval = 5000;
                timerAdShowup.Elapsed += OnTimedEvent;
                timerAdShowup.AutoReset = false;
                timerAdShowup.Enabled = true; 

                RegisterReceiver(broadcastReceiver, new IntentFilter("PauseAds"));
                // Hides the ads. If the app has become pro in the meantime, the header collapses
                // to zero height, the margin is reapplied and the screen refreshes. Otherwise a
                // three-minute timer (180000 ms) later broadcasts ResumeAds.
                broadcastReceiver.PauseAdsReceived += (sender, e) =>
                {
                    Toolkit.Log("ActivityMain.PauseAds"); 
                    AppState.Get.PauseAds = true;
                    AdContainer.Visibility = ViewStates.Invisible;
                    AdContainer.Alpha = 0f;

                    if (AppState.Get.ProVersion)
                    {
                        LinearLayout ATHeader = FindViewById<LinearLayout>(Resource.Id.ATHeader);
                        // A height of 0 collapses the header area that held the banner.
                        ATHeader.LayoutParameters = new LinearLayout.LayoutParams(Android.Widget.LinearLayout.LayoutParams.MatchParent, 0);
                        dayLayout = FindViewById<RelativeLayout>(Resource.Id.dayLayout);
                        var layoutParams = (LinearLayout.LayoutParams)dayLayout.LayoutParameters;
                        layoutParams.BottomMargin = (int)(wheelTopMargin * Resources.DisplayMetrics.ScaledDensity);
                        dayLayout.LayoutParameters = layoutParams;

                        RefreshInterface();
                    }
                    else
                    {
                        timerAdClosed = new System.Timers.Timer();
                        timerAdClosed.Interval = 180000;
                        timerAdClosed.Elapsed += OnTimedEvent;
                        timerAdClosed.AutoReset = false;
                        timerAdClosed.Enabled = true;
                    }
                };

                RegisterReceiver(broadcastReceiver, new IntentFilter("ResumeAds"));
                // Clears the pause flag and shows the banner again. InitAdBanner only reloads if
                // no ad was ever created.
                broadcastReceiver.ResumeAdsReceived += (sender, e) =>
                {
                    Toolkit.Log("ActivityMain.ResumeAds"); 
                    AppState.Get.PauseAds = false;
                    InitAdBanner();
                };
            }
            else
            {
                // Pro version: there is no banner, so the margin is larger, 50 for 16/9 or taller
                // and 20 otherwise. The header is collapsed and the banner layout emptied.
                if (deviceAspectRatio >= (16f / 9f))
                {
                    wheelTopMargin = 50;
                }
                else if (deviceAspectRatio < (16f / 9f))
                {
                    wheelTopMargin = 20;
                }

                LinearLayout ATContentLayout = FindViewById<LinearLayout>(Resource.Id.ATHeader);
                ATContentLayout.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0);
                this.BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.BannerAdLayout);
                this.BannerAdLayout.RemoveAllViews();
            }

            // Registers this activity with the current-activity plugin, which the in-app billing
            // plugin used in OnActivityResult works with.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, savedInstanceState);
        }
        /// <summary>
        /// Releases the banner and the receiver, then saves the app data to file, passing
        /// AppState.Get.XMLLock to the writer.
        /// </summary>
        protected override void OnDestroy()
        {
            Toolkit.Log("MainActivity");

            if (bannerView != null)
                bannerView.Destroy();
            if(broadcastReceiver!=null)
                UnregisterReceiver(broadcastReceiver);

            var dataIO = new DataIO();
            dataIO.WriteDataToFile(AppState.Get.XMLLock);

            base.OnDestroy();
        }
        protected override void OnStart()
        {
            Toolkit.Log("ActivityMain");

            base.OnStart();

            // The header and day views are created in code here because InitHeaderLayout and
            // InitDayLayout expect them to exist, then set their layout parameters and add them to
            // the layout.
            if (firstTimeActive)
            {
                // UI Elements
                buttonMenu = new ImageView(this);
                buttonSettings = new ImageView(this);
                labelCurrentDay = new TextView(this);
                buttonNextDay = new Button(this);
                buttonPrevDay = new Button(this);

                mainActivityLayout = FindViewById<LinearLayout>(Resource.Id.MainActivityLayout);
                mainActivityLayout.SetOnTouchListener(this);

                BitmapFactory.Options opt = new BitmapFactory.Options();
                opt.InScaled = false;
                iconsBitmap = Toolkit.GetIconsBitmap(this, opt);

                // Bitmaps
                float scale = Resources.DisplayMetrics.ScaledDensity;
                float deviceAspectRatio = (float)Resources.DisplayMetrics.WidthPixels / (float)Resources.DisplayMetrics.HeightPixels;
                // The icon cell size is 30 times the rounded density. For example, density 2.625
                // rounds to 3, giving 90-pixel cells.
                float icons_size = 30 * (float)System.Math.Round(Resources.DisplayMetrics.Density);

                // Constant Texts
                textToday = Resources.GetString(Resource.String.today);
                // These strings must be loaded before InitInterface, because InitDayLayout sets
                // the back-to-today label from textToday.
                textYesterday = Resources.GetString(Resource.String.yesterday);

                InitInterface();

                // Menú lateral
                drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
                navigationView = FindViewById<Android.Support.Design.Widget.NavigationView>(Resource.Id.nav_view);
                listMenu = FindViewById<ListView>(Resource.Id.listMenu);

                // Menu item ids 0 to 9 are what OnClickMenuItem switches on. Each icon is the cell
                // at (column, row) of the sprite; for example, Share uses column 0, row 4, which
                // is x 0 and y 4 × icons_size.
                MenuItem[] items = new MenuItem[]{
                    new MenuItem(0,Resources.GetString(Resource.String.menu_share), Bitmap.CreateBitmap(iconsBitmap, (int)(0 * icons_size), (int)(4 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(1,Resources.GetString(Resource.String.menu_intro), Bitmap.CreateBitmap(iconsBitmap, (int)(0 * icons_size), (int)(3 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(2,Resources.GetString(Resource.String.menu_help), Bitmap.CreateBitmap(iconsBitmap, (int)(1 * icons_size), (int)(4 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(3,Resources.GetString(Resource.String.menu_policity), Bitmap.CreateBitmap(iconsBitmap, (int)(2 * icons_size), (int)(4 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(4,Resources.GetString(Resource.String.menu_support), Bitmap.CreateBitmap(iconsBitmap, (int)(1 * icons_size), (int)(3 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(5,Resources.GetString(Resource.String.menu_follow)+" Twitter", Bitmap.CreateBitmap(iconsBitmap, (int)(4 * icons_size), (int)(3 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(6,Resources.GetString(Resource.String.menu_like)+" Facebook", Bitmap.CreateBitmap(iconsBitmap, (int)(3 * icons_size), (int)(3 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(7,Resources.GetString(Resource.String.menu_follow)+" Instagram", Bitmap.CreateBitmap(iconsBitmap, (int)(3 * icons_size), (int)(4 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(8,Resources.GetString(Resource.String.menu_settings), Bitmap.CreateBitmap(iconsBitmap, (int)(5 * icons_size), (int)(3 * icons_size), (int)icons_size, (int)icons_size)),
                    new MenuItem(9,Resources.GetString(Resource.String.menu_about), Bitmap.CreateBitmap(iconsBitmap, (int)(6 * icons_size), (int)(3 * icons_size), (int)icons_size, (int)icons_size))
                };

                navigationView.SetBackgroundColor(Color.ParseColor("#BE000000"));
                listMenu.Adapter = new MenuAdapter(this, items);
                listMenu.Divider = new Android.Graphics.Drawables.ColorDrawable(Color.Transparent);
                listMenu.DividerHeight = 0;
                // initialize menu scrolling upon start
                listMenu.SetSelection(0);

                // Scrolling to position 0 first makes the drawer open at the top of the list.
                listMenu.ItemClick += new System.EventHandler<AdapterView.ItemClickEventArgs>(OnClickMenuItem);
            }

            // IsKitKatWithStepCounter checks only the SDK level, so the sensor alert appears only
            // on devices below KitKat that are not emulators. In that case the service is neither
            // restarted nor bound.
            if (!IsKitKatWithStepCounter(PackageManager) && !Toolkit.IsEmulator())
            {
                Toolkit.Log("Not compatible with sensors, stopping service.");
                var title = Resources.GetString(Resource.String.sensor_needed_title);
                var content = Resources.GetString(Resource.String.sensor_needed_content);
                var alert = new CustomAlert(this, title, content, CustomAlertTypes.Default);
                alert.Show();
            }
            else
            {
                Toolkit.Log("IsKitKatWithStepCounter found");
                // On the first start OnCreate has already started the service, so only later
                // starts restart it.
                if (!firstTimeActive)
                {
                    Toolkit.Log("StartMotionService");
                    StartMotionService();
                }
                Toolkit.Log("IsBound: " + IsBound);
                if (!IsBound)
                {
                    Intent i = new Intent(this, typeof(MotionService));
                    serviceConnection = new MotionServiceConnection(this);
                    BindService(i, serviceConnection, Bind.AutoCreate);
                }
            }
        }
        /// <summary>
        /// Unbinding on stop balances the bind in OnStart. The service itself keeps running because
        /// it was started, not only bound.
        /// </summary>
        protected override void OnStop()
        {
            Toolkit.Log("ActivityMain");

            base.OnStop();

            if (IsBound)
            {
                UnbindService(serviceConnection);
                this.IsBound = false;
            }
        }
        /// <summary>
        /// Recreates the gesture detectors unless the activity is coming back from a child screen,
        /// resumes the banner, and handles a change of calendar day.
        /// </summary>
        protected override void OnResume()
        {
            Toolkit.Log("ActivityMain");

            base.OnResume();

            if (!movedToNewActivity)
            {
                gestureDetector = new Toolkit.HiddenReference<GestureDetector>();
                gestureDetector.Value = new GestureDetector(this, this);
                singleTapDetector = new Toolkit.HiddenReference<GestureDetector>();
                singleTapDetector.Value = new GestureDetector(this, new Toolkit.SingleTapConfirm());
            }

            if (bannerView != null)
                bannerView.Resume();

            string todayDate = String.Format("{0}-{1}-{2}", DateTime.Now.Year, DateTime.Now.Month.ToString("D2"), DateTime.Now.Day.ToString("D2"));
            Toolkit.Log("todayDate: " + todayDate);
            Toolkit.Log("lastActiveDate: " + lastActiveDate);
            // Runs when the date differs from the last resume and hour data exists. HoursArray[0]
            // holds the newest hour, because new hours are inserted at index 0.
            if ((lastActiveDate != todayDate) && AppState.Get.HoursArray.Count > 0)
            {
                // THE DAY HAS CHANGED. CREATE AN HOUR TO INITIALIZE THE DAY
                Toolkit.Log("The day has changed.");
                var hour = AppState.Get.HoursArray[0];
                string lastHourDate = String.Format("{0}-{1}-{2}", hour.year, hour.month.ToString("D2"), hour.day.ToString("D2"));
                Toolkit.Log("lastHourDate: " + lastHourDate);
                // If the newest stored hour is not from today, a zero hour stamped with the
                // current hour, day, weekday, culture week of year, month and year is put first,
                // and today's counters are reset to zero.
                if (todayDate != lastHourDate)
                {
                    Toolkit.Log("Add a new blank hour");
                    var calendar = System.Globalization.DateTimeFormatInfo.CurrentInfo.Calendar;
                    int year_week = calendar.GetWeekOfYear(DateTime.Now, System.Globalization.DateTimeFormatInfo.CurrentInfo.CalendarWeekRule, System.Globalization.DateTimeFormatInfo.CurrentInfo.FirstDayOfWeek);
                    ATHour first_hour = new ATHour(0, 0, 0, DateTime.Now.Hour, DateTime.Now.Day, (int)DateTime.Now.DayOfWeek, year_week, DateTime.Now.Month, DateTime.Now.Year);
                    AppState.Get.HoursArray.Insert(0, first_hour);
                    AppState.Get.TodayStepsCount = 0;
                    AppState.Get.TodayActiveTime = 0;
                }
                // The engine's arrays and the screen are rebuilt even when today's hour already
                // existed, since the displayed day may still be stale.
                engine.PopulateInternalArrays();
                RefreshInterface();
            }
            lastActiveDate = todayDate;

            // Both flags are cleared only after everything above has read them.
            firstTimeActive = false;
            movedToNewActivity = false;
        }
        protected override void OnPause()
        {
            Toolkit.Log("ActivityMain");

            base.OnPause();
            if (bannerView != null)
                bannerView.Pause();
        }
        /// <summary>
        /// The billing plugin sees every result first, and any non-OK result stops here. Code 1
        /// (hours screen) returns a day index to show, and code 5 (settings) refreshes the current
        /// day if settings changed. Other results carry an ActivityType naming the next screen to
        /// open.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Plugin.InAppBilling.InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);

            if (resultCode != Result.Ok)
                return;

            if (requestCode == 1)
            {
                GoToNewDay(false, false, false, true, data.GetIntExtra("DayIndex", 0));
            }
            else if (requestCode == 5)
            {
                if (data.GetBooleanExtra("SettingsChanged", false))
                {
                    RefreshInterface(wheelDayIndex);
                }
                return;
            }

            ActivityType type = (ActivityType)data.GetIntExtra("ActivityType", 0);
            // Hours: opens the hours screen for the returned day and also moves the wheel to that
            // day underneath it.
            if (type == ActivityType.Hours)
            {
                Intent i = new Intent(this, typeof(ActivityHours));

                i.PutExtra("DayIndex", data.GetIntExtra("DayIndex", 0));
                this.StartActivityForResult(i, 1);
                GoToNewDay(false, false, false, true, data.GetIntExtra("DayIndex", 0));
            }
            else if (type == ActivityType.Days)
            {
                // The Animate extra is read as a serializable value and parsed from its string
                // form, then passed on as a string again.
                bool animate = bool.Parse(data.GetSerializableExtra("Animate").ToString());
                Intent i = new Intent(this, typeof(ActivityDays));
                i.PutExtra("DayIndex", data.GetIntExtra("DayIndex", 0));
                i.PutExtra("Animate", animate.ToString());
                this.StartActivityForResult(i, 2);
            }
            else if (type == ActivityType.Weeks)
            {
                Intent i = new Intent(this, typeof(ActivityWeeks));
                this.StartActivityForResult(i, 3);
            }
            else if (type == ActivityType.Months)
            {
                Intent i = new Intent(this, typeof(ActivityMonths));
                this.StartActivityForResult(i, 4);
            }
        }

        /// <summary>
        /// Denied body-sensor permissions are only logged. For storage, any single denial cancels
        /// the pending share; if all are granted, Share runs.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == REQUEST_CODE_BODYSENSORS_PERMISSION)
            {
                for (var i = 0; i < grantResults.Count(); i++)
                {
                    if (grantResults[i] == Android.Content.PM.Permission.Denied)
                    {
                        Toolkit.Log(permissions[i] + " was denied");
                    }
                }
            }
            else if (requestCode == REQUEST_CODE_READ_WRITE_STORAGE_PERMISSION)
            {
                for (var i = 0; i < grantResults.Count(); i++)
                {
                    if (grantResults[i] == Android.Content.PM.Permission.Denied)
                    {
                        Toolkit.Log(permissions[i] + " was denied");
                        return;
                    }
                }
                Share();
            }
            else
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        /// <summary>
        /// Body-sensor permission is requested only when a step-counter sensor exists and the
        /// runtime permission model applies (Android M and later). Without the sensor the code only
        /// logs.
        /// </summary>
        private void GetPermissions()
        {
            string[] perms = new string[] {
            Android.Manifest.Permission.BodySensors
        };

            var SensorManager = (SensorManager)GetSystemService(Android.Content.Context.SensorService);
            Sensor sensor = SensorManager.GetDefaultSensor(SensorType.StepCounter);

            if (sensor != null)
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    RequestPermissions(perms, REQUEST_CODE_BODYSENSORS_PERMISSION);
                }
            }
            else
            {
                Toolkit.Log("No StepCounter sensor present. Using Accelerometer.");
            }
        }
        #endregion

        /// <summary>
        /// Needs at least 14 day entries before showing the last-week notification. Its action
        /// opens the weeks screen with request code 3.
        /// </summary>
        private void ShowWeekOverview()
        {
            if (AppState.Get.DaysArray.Count < 14)
                return;

            var notifications = new Notifications(this);
            notifications.ShowLastWeekOverview(new Action(()=> {
                Intent intent = new Intent(this, typeof(ActivityWeeks));
                StartActivityForResult(intent, 3);
            }));
        }
        /// <summary>
        /// Requests activity updates every 2000 ms, delivered to ServiceActivityRecognition through
        /// a pending intent with request code 101. UpdateCurrent refreshes the extras of an
        /// existing matching intent.
        /// </summary>
        private void CreateActivityRecognitionSubscription()
        {
            if (activityRecognitionClient == null)
            {
                activityRecognitionClient = new ActivityRecognitionClient(this);
            }

            Intent i = new Intent(this, typeof(ServiceActivityRecognition));
            PendingIntent pendingIntent = PendingIntent.GetService(this, 101, i, PendingIntentFlags.UpdateCurrent);

            Android.Gms.Tasks.Task task = activityRecognitionClient.RequestActivityUpdates(2000, pendingIntent);
            task.AddOnSuccessListener(new ActivityRecognitionRequestSuccessListener());
            task.AddOnFailureListener(new ActivityRecognitionRequestFailureListener());
        }
        /// <summary>
        /// Builds the same intent and request code as the create method, so the pending intent
        /// matches and the earlier subscription is the one removed.
        /// </summary>
        private void RemoveActivityRecognitionSubscription()
        {
            if (activityRecognitionClient == null)
            {
                activityRecognitionClient = new ActivityRecognitionClient(this);
            }

            Intent i = new Intent(this, typeof(ServiceActivityRecognition));
            PendingIntent pendingIntent = PendingIntent.GetService(this, 101, i, PendingIntentFlags.UpdateCurrent);

            Android.Gms.Tasks.Task task = activityRecognitionClient.RemoveActivityUpdates(pendingIntent);
            task.AddOnSuccessListener(new ActivityRecognitionRemoveSuccessListener());
            task.AddOnFailureListener(new ActivityRecognitionRemoveFailureListener());
        }

        #region INTERFACE INITIALIZATION
        /// <summary>
        /// Builds the header, the day row, the wheel and the circles, in that order. The wheel's
        /// daily goal is the weekly target divided by 7; for example, 70000 gives 10000.
        /// </summary>
        private void InitInterface()
        {
            Toolkit.Log("");

            // HEADER
            InitHeaderLayout();

            // DAY CONTROLLER LAYOUT
            InitDayLayout();

            wheelContainer = FindViewById<CustomWheelLayout>(Resource.Id.wheelContainer);
            wheelContainer.Initialize(0, 0, AppState.Get.TargetWeeklySteps / 7, this);

            var scale = Resources.DisplayMetrics.ScaledDensity;

            // Seven slots, one per weekday starting at the culture's first day. prevCircleValues
            // starts at zero, so the first refresh animates up from empty.
            var circleValues = Enumerable.Repeat(0.0f, 7).ToList();
            prevCircleValues = Enumerable.Repeat(0.0f, 7).ToList();
            UpdateCircles(ref circleValues);

            customCirclesContainer = FindViewById<RelativeLayout>(Resource.Id.customCirclesContainer);
            LayoutInflater inflater = LayoutInflater;
            circlesLayout = inflater.Inflate(Resource.Layout.CustomCircles, null);
            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, (int)(50 * scale));
            layoutParams.AddRule(LayoutRules.CenterHorizontal);
            layoutParams.AddRule(LayoutRules.CenterVertical);
            var circlesContainer = circlesLayout.FindViewById<RelativeLayout>(Resource.Id.innerCirclesContainer);
            customCircles = new CustomCircles(this);
            customCircles.LayoutParameters = layoutParams;
            float circleMargin = 14 * scale;
            customCircles.Initialize(prevCircleValues, circleValues, circleMargin, 0, 0, circlesLayout.FindViewById<RelativeLayout>(Resource.Id.circlesLabelsContainer));
            // Tapping the circles opens the days screen at today with animation, using request
            // code 2.
            customCircles.Click += delegate
            {
                movedToNewActivity = true;
                Intent i = new Intent(this, typeof(ActivityDays));
                i.PutExtra("DayIndex", 0);
                i.PutExtra("Animate", true.ToString());
                this.StartActivityForResult(i, 2);
            };

            // The circles view is added only if it is not already a child, which avoids adding the
            // same view twice.
            if (circlesContainer.IndexOfChild(customCircles) == -1)
                circlesContainer.AddView(customCircles);

            customCirclesContainer.AddView(circlesLayout);

            isInterfaceInitialized = true;
            // Refreshes right away only if stored data is ready and no refresh has happened yet.
            // Otherwise a later RefreshRequestReceived broadcast or OnResume does it.
            if (shouldRefreshInterface && AppState.Get.DataFromStorageLoaded)
                RefreshInterface();
        }
        /// <summary>
        /// Places 30×30 scaled buttons in the top-left and top-right corners with 10 scaled units
        /// of margin. The menu icon is cell (0,0) and the settings icon is cell (5,3) of the
        /// sprite.
        /// </summary>
        private void InitHeaderLayout()
        {
            var scale = Resources.DisplayMetrics.ScaledDensity;
            float icons_size = 30 * (float)System.Math.Round(Resources.DisplayMetrics.Density);
            
            var headerLayout = FindViewById<RelativeLayout>(Resource.Id.headerLayout);

            RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams((int)(30 * scale), (int)(30 * scale));
            layoutParams.LeftMargin = (int)(10 * scale);
            layoutParams.TopMargin = (int)(10 * scale);
            layoutParams.AddRule(LayoutRules.AlignParentLeft);
            buttonMenu.LayoutParameters = layoutParams;

            layoutParams = new RelativeLayout.LayoutParams((int)(30 * scale), (int)(30 * scale));
            layoutParams.RightMargin = (int)(10 * scale);
            layoutParams.TopMargin = (int)(10 * scale);
            layoutParams.AddRule(LayoutRules.AlignParentRight);
            buttonSettings.LayoutParameters = layoutParams;

            buttonMenu.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, 0, 0, (int)icons_size, (int)icons_size));
            // Resets the list to its top before opening the drawer from the start edge.
            buttonMenu.Click += delegate {
                // in drawer click, scroll up drawer
                listMenu.SetSelection(0);
                drawerLayout.OpenDrawer(Android.Support.V4.View.GravityCompat.Start);
            };

            buttonSettings.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(5 * (int)icons_size), (int)(3 * (int)icons_size), (int)icons_size, (int)icons_size));
            buttonSettings.Click += delegate {
                OpenSettingsActivity();
            };

            headerLayout.AddView(buttonMenu);
            headerLayout.AddView(buttonSettings);
        }
        /// <summary>
        /// Lays out the day row: a centred day label flanked by previous and next arrows, and below
        /// it a hidden "back to today" control. The row's bottom margin comes from wheelTopMargin.
        /// </summary>
        private void InitDayLayout()
        {
            var scale = Resources.DisplayMetrics.ScaledDensity;
            float icons_size = 30 * (float)System.Math.Round(Resources.DisplayMetrics.Density);

            dayLayout = FindViewById<RelativeLayout>(Resource.Id.dayLayout);
            var dayLayoutParams = (LinearLayout.LayoutParams)dayLayout.LayoutParameters;
            dayLayoutParams.BottomMargin = (int)(wheelTopMargin * scale);
            dayLayout.LayoutParameters = dayLayoutParams;

            var layoutParams = new RelativeLayout.LayoutParams((int)(160 * scale), RelativeLayout.LayoutParams.WrapContent);
            layoutParams.AddRule(LayoutRules.CenterHorizontal);
            layoutParams.AddRule(LayoutRules.AlignBottom);
            layoutParams.TopMargin = 0;
            labelCurrentDay.LayoutParameters = layoutParams;
            labelCurrentDay.Typeface = Toolkit.AvenirDemiBoldFont(this);
            labelCurrentDay.Gravity = GravityFlags.Center;
            labelCurrentDay.SetTextSize(ComplexUnitType.Sp, 25);
            labelCurrentDay.SetTextColor(Color.White);
            // Fixed ids let the arrow buttons be placed LeftOf and RightOf the label inside the
            // RelativeLayout.
            labelCurrentDay.Id = 1000;

            layoutParams = new RelativeLayout.LayoutParams((int)(30 * scale), (int)(30 * scale));
            layoutParams.RightMargin = 0;
            layoutParams.AddRule(LayoutRules.LeftOf, labelCurrentDay.Id);
            buttonPrevDay.LayoutParameters = layoutParams;
            buttonPrevDay.Background = new BitmapDrawable(this.Resources, Bitmap.CreateBitmap(iconsBitmap, (int)(2 * icons_size), (int)(0 * icons_size), (int)icons_size, (int)icons_size));
            Toolkit.SetButtonStatus(buttonPrevDay);
            // The previous arrow moves to an older day and is acted on only while an older entry
            // exists. The next arrow moves toward today and is acted on only when not already on
            // today.
            buttonPrevDay.Click += delegate { if (wheelDayIndex < AppState.Get.DaysArray.Count - 1) GoToNewDay(true); };

            layoutParams = new RelativeLayout.LayoutParams((int)(30 * scale), (int)(30 * scale));
            layoutParams.LeftMargin = 0;
            layoutParams.AddRule(LayoutRules.RightOf, labelCurrentDay.Id);
            buttonNextDay.LayoutParameters = layoutParams;
            buttonNextDay.Background = new BitmapDrawable(this.Resources, Bitmap.CreateBitmap(iconsBitmap, (int)(3 * icons_size), (int)(0 * icons_size), (int)icons_size, (int)icons_size));
            Toolkit.SetButtonStatus(buttonNextDay);
            buttonNextDay.Click += delegate { if (wheelDayIndex > 0) GoToNewDay(false); };

            layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            layoutParams.TopMargin = (int)(5 * scale);
            layoutParams.BottomMargin = (int)(20 * scale);
            layoutParams.AddRule(LayoutRules.CenterHorizontal);
            layoutParams.AddRule(LayoutRules.Below, labelCurrentDay.Id);
            containerBackButton = new RelativeLayout(this);
            containerBackButton.LayoutParameters = layoutParams;
            // Starts invisible. GoToNewDay shows it from index 2 onward, since index 0 and 1 are
            // already labelled Today and Yesterday.
            containerBackButton.Visibility = ViewStates.Invisible;

            layoutParams = new RelativeLayout.LayoutParams((int)(20 * scale), (int)(20 * scale));
            layoutParams.AddRule(LayoutRules.AlignLeft);
            layoutParams.RightMargin = (int)(5 * scale);
            buttonBackToFirstDay = new Button(this);
            buttonBackToFirstDay.LayoutParameters = layoutParams;
            var icon = new BitmapDrawable(this.Resources, Bitmap.CreateBitmap(iconsBitmap, (int)(2 * icons_size), (int)(5 * icons_size), (int)icons_size, (int)icons_size));
            icon.SetTint(Color.Gray);
            buttonBackToFirstDay.Background = icon;
            // Gives the label a sibling id to sit RightOf.
            buttonBackToFirstDay.Id = 1001;

            layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            layoutParams.AddRule(LayoutRules.CenterVertical);
            layoutParams.AddRule(LayoutRules.AlignLeft);
            layoutParams.AddRule(LayoutRules.RightOf, buttonBackToFirstDay.Id);
            labelBackToFirstDay = new TextView(this);
            labelBackToFirstDay.LayoutParameters = layoutParams;
            labelBackToFirstDay.Typeface = Toolkit.AvenirDemiBoldFont(this);
            labelBackToFirstDay.Gravity = GravityFlags.Center;
            labelBackToFirstDay.SetTextSize(ComplexUnitType.Sp, 13);
            labelBackToFirstDay.SetTextColor(Color.Gray);
            labelBackToFirstDay.Text = textToday;

            containerBackButton.AddView(buttonBackToFirstDay);
            containerBackButton.AddView(labelBackToFirstDay);

            // Tapping the control jumps straight to today (resetDay true).
            containerBackButton.Click += delegate { GoToNewDay(false, true); };

            dayLayout.AddView(labelCurrentDay);
            dayLayout.AddView(buttonPrevDay);
            dayLayout.AddView(buttonNextDay);
            dayLayout.AddView(containerBackButton);
        }

        #endregion
        #region GENERAL

        /// <summary>
        /// Does nothing if the service is already running. From Android O onward a
        /// foreground-service start is used, and earlier versions use a plain start. Any exception
        /// is logged and swallowed, so the screen still opens.
        /// </summary>
        private void StartMotionService()
        {
            try
            {
                if (Toolkit.IsServiceRunning(this, typeof(MotionService)))
                    return;

                Intent i = new Intent(this, typeof(MotionService));
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    StartForegroundService(i);
                }
                else
                {
                    StartService(i);
                }
            }
            catch (System.Exception ex)
            {
                Toolkit.Log("! Exception: " + ex.Message);
            }
        }

        void ISensorEventListener.OnSensorChanged(SensorEvent e)
        {
        }
        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {
            Toolkit.Log("Accuracy Changed");
        }

        #region ONTOUCH
        /// <summary>
        /// A confirmed single tap on the wheel view opens the hours screen for the displayed day
        /// with request code 1. Every touch is still passed to the swipe detector, and the method
        /// always returns true to consume the event.
        /// </summary>
        public bool OnTouch(View v, MotionEvent e)
        {
            if (v == wheelContainer.customWheel && singleTapDetector.Value.OnTouchEvent(e))
            {
                movedToNewActivity = true;
                Intent i = new Intent(this, typeof(ActivityHours));
                i.PutExtra("DayIndex", wheelDayIndex);
                this.StartActivityForResult(i, 1);
            }

            gestureDetector.Value.OnTouchEvent(e);

            return true;
        }
        /// <summary>
        /// Touches not consumed by a child view arrive here and go to the same swipe detector.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            gestureDetector.Value.OnTouchEvent(e);
            return true;
        }
        
        public bool OnDown(MotionEvent e)
        {
            return true;
        }
        /// <summary>
        /// Counts as a swipe only when horizontal movement dominates and both distance and speed
        /// exceed 100. For example, dx = -250, dy = 40, vx = -900 is a left swipe, which moves
        /// toward today.
        /// </summary>
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            var distanceX = e2.GetX() - e1.GetX();
            var distanceY = e2.GetY() - e1.GetY();

            if ((Math.Abs(distanceX) > Math.Abs(distanceY)) && Math.Abs(distanceX) > swipeDistanceThreshold &&
                Math.Abs(velocityX) > swipeVelocityThreshold)
            {
                if (distanceX > 0)
                {
                    OnSwipeRight();
                }
                else
                {
                    OnSwipeLeft();
                }
                return true;
            }

            return false;
        }
        public void OnLongPress(MotionEvent e)
        {
        }
        /// <summary>
        /// Returning false leaves scrolls unhandled, so only flings change the day.
        /// </summary>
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
        #endregion

        #region UI METHODS

        /// <summary>
        /// Swiping left moves to a newer day, but not past today. Swiping right presses the
        /// previous arrow, and that arrow's handler checks the older bound.
        /// </summary>
        private void OnSwipeLeft()
        {
            if (wheelDayIndex > 0)
            {
                buttonNextDay.PerformClick();
            }
        }
        private void OnSwipeRight()
        {
            buttonPrevDay.PerformClick();
        }
        /// <summary>
        /// Fills a scratch list from UpdateCircles and replaces circlesLayout with a freshly
        /// inflated layout that is not attached here.
        /// </summary>
        private void RedrawCircles()
        {
            var circleValues = Enumerable.Repeat(0, 7).ToList();
            var tempValues = Enumerable.Repeat(0.0f, 7).ToList();
            UpdateCircles(ref tempValues);
            LayoutInflater inflater = LayoutInflater;
            circlesLayout = inflater.Inflate(Resource.Layout.CustomCircles, null);
        }
        /// <summary>
        /// Walks DaysArray from newest to oldest, maps each weekday to its slot, and stores steps /
        /// TargetDailySteps capped at 1. For example, with a target of 8000, 6000 steps gives 0.75
        /// and 12000 gives 1.
        /// </summary>
        private void UpdateCircles(ref List<float> values)
        {
            var currentCulture = Thread.CurrentThread.CurrentCulture;
            var firstDayOfTheWeek = currentCulture.DateTimeFormat.FirstDayOfWeek;
            int weekDayIndex = (int)DateTime.Now.DayOfWeek;

            for (int i = 0; i < AppState.Get.DaysArray.Count; i++)
            {
                var steps = AppState.Get.DaysArray[i].steps;
                int weekday = AppState.Get.DaysArray[i].weekday;

                // The entry matching today's weekday takes the live TodayStepsCount instead of the
                // stored steps.
                if (weekday == (int)DateTime.Now.DayOfWeek)
                {
                    steps = AppState.Get.TodayStepsCount;
                }

                // Weekdays are shifted so slot 0 is the culture's first day. A weekday before it
                // wraps round: for a Monday-first week, Sunday (0) minus 1 gives -1, slot 6.
                weekday = weekday - (int)firstDayOfTheWeek;
                if (weekday < 0)
                    weekday += 7;

                var percentage = (float)steps / (float)AppState.Get.TargetDailySteps;
                values[weekday] = percentage > 1.0f ? 1.0f : percentage;

                // The walk stops once the first slot of the week is written, so only the current
                // week's days are filled and the other slots stay 0.
                if (weekday == 0)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// previous true steps to an older day (index + 1, up to the oldest), and false steps to a
        /// newer one (index - 1, down to 0). resetDay forces 0, and goToCertainDay, applied last,
        /// sets dayIndex. firstCall skips the stepping and the button states.
        /// </summary>
        private void GoToNewDay(bool previous, bool resetDay = false, bool firstCall = false, bool goToCertainDay = false, int dayIndex = 0)
        {
            if (!isInterfaceInitialized)
                return;

            if (!firstCall)
            {
                var oldestDayIndex = AppState.Get.DaysArray.Count - 1;

                if (!previous)
                {
                    if (wheelDayIndex > 0)
                        wheelDayIndex--;
                }
                else
                {
                    if(wheelDayIndex< oldestDayIndex)
                        wheelDayIndex++;
                }
                if (resetDay)
                    wheelDayIndex = 0;

                if (goToCertainDay)
                    wheelDayIndex = dayIndex;

                // Check if next button should be enabled
                buttonNextDay.Enabled = wheelDayIndex == 0 ? false : true;
                // Next is disabled on today and Previous on the oldest day. SetButtonStatus is
                // applied after Enabled changes so the look follows the state.
                buttonPrevDay.Enabled = wheelDayIndex == oldestDayIndex ? false : true;
                containerBackButton.Visibility = (wheelDayIndex == 0 || wheelDayIndex == 1) ? ViewStates.Invisible : ViewStates.Visible;
                Toolkit.SetButtonStatus(buttonNextDay);
                Toolkit.SetButtonStatus(buttonPrevDay);
            }

            // Stops when the index is out of range, for example when DaysArray is empty (Count 0),
            // so nothing below indexes past the end.
            if (wheelDayIndex >= AppState.Get.DaysArray.Count)
                return;

            // Get values to filter
            var day = AppState.Get.DaysArray[wheelDayIndex].day;
            var month = AppState.Get.DaysArray[wheelDayIndex].month;
            var year = AppState.Get.DaysArray[wheelDayIndex].year;

            var steps = AppState.Get.DaysArray[wheelDayIndex].steps;
            var time = AppState.Get.DaysArray[wheelDayIndex].time;

            Toolkit.Log($"time: {time}");

            var dayNames = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.DayNames;
            // Abbreviates the weekday by taking the culture's full day name, keeping its first
            // three characters and title-casing them, so "monday" becomes "Mon".
            var dayOfWeek = DateTime.Parse($"{year}-{month}-{day}").DayOfWeek;
            var dayStr = dayNames[(int)dayOfWeek].Substring(0, 3).ToLower();
            dayStr = System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(dayStr);

            // Today shows the live counters rather than the stored day totals.
            if (wheelDayIndex == 0)
            {
                steps = AppState.Get.TodayStepsCount;
                time = AppState.Get.TodayActiveTime;
            }

            wheelContainer.Update(steps, time, AppState.Get.TargetWeeklySteps / 7);

            if (wheelDayIndex == 0)
            {
                labelCurrentDay.Text = textToday;
                return;
            }

            if (wheelDayIndex == 1)
            {
                labelCurrentDay.Text = textYesterday;
                return;
            }

            // A four-digit year becomes an apostrophe plus its last two digits. It is dropped when
            // the index is smaller than today's day of year, for example any index below 40 on the
            // 40th day.
            var yearFormatted = "\'" + year.ToString().Substring(2);
            if (wheelDayIndex < DateTime.Now.DayOfYear) // Remove year if it is the same
            {
                yearFormatted = "";
            }

            // Metric setting puts the day before the month; otherwise the month comes first.
            if (AppState.Get.MetricSystem)
            {
                labelCurrentDay.Text = $"{dayStr} {day}/{month} {yearFormatted}";
            }
            else
            {
                labelCurrentDay.Text = $"{dayStr} {month}/{day} {yearFormatted}";
            }
        }
        #endregion

        /// <summary>
        /// Moves the wheel to today (dayIndex 0) or to the given day, then recomputes the circles.
        /// The old values are passed so the circles can animate from them, and a copy of the new
        /// list becomes the next old values.
        /// </summary>
        public void RefreshInterface(int dayIndex = 0)
        {
            Toolkit.Log("");
            if (!isInterfaceInitialized)
                return;

            if (AppState.Get.DaysArray.Count > 0)
            {
                ShowWeekOverview();
            }

            if (dayIndex == 0)
            {
                GoToNewDay(false, true);
            }
            else
            {
                GoToNewDay(false, false, false, true, dayIndex);
            }

            var circleValues = Enumerable.Repeat(0.0f, 7).ToList();
            UpdateCircles(ref circleValues);
            customCircles.Update(prevCircleValues, circleValues);
            this.prevCircleValues = new List<float>(circleValues);

            // Above 130% of the daily target (for example, more than 13000 steps on a 10000
            // target), the review request is flagged once per calendar date. A five-second timer
            // then pings it on each refresh.
            if (AppState.Get.TodayStepsCount > 1.3f * AppState.Get.TargetDailySteps)
            {
                var thisDate = String.Format("{0:D}-{1:D2}-{2:D2}", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                if (thisDate != reviewRequest.LastEventDate)
                {
                    reviewRequest.ShouldShowRequest = true;
                    reviewRequest.LastEventDate = thisDate;
                }

                timerReviewShowup = new System.Timers.Timer();
                timerReviewShowup.Interval = 5000;
                timerReviewShowup.Elapsed += OnTimedEvent;
                timerReviewShowup.AutoReset = false;
                timerReviewShowup.Enabled = true;
            }
            shouldRefreshInterface = false;
        }
        /// <summary>
        /// The result depends only on the SDK level being at least KitKat.
        /// </summary>
        public static bool IsKitKatWithStepCounter(Android.Content.PM.PackageManager pm)
        {
            return Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat;
        }

        /// <summary>
        /// Opens settings at the main screen with request code 5. OnActivityResult refreshes the
        /// current day when it returns SettingsChanged.
        /// </summary>
        private void OpenSettingsActivity()
        {
            movedToNewActivity = true;

            SettingsScreens settingsScreens = new SettingsScreens(this);

            Intent i = new Intent(this, typeof(ActivitySettings));
            i.PutExtra("Type", settingsScreens.MainScreenId);
            StartActivityForResult(i, 5);
        }
        /// <summary>
        /// Captures the whole window by drawing the decor root view into an ARGB bitmap of its
        /// size, then saves it as a quality-100 JPEG in the public app folder. The path is returned
        /// even if writing failed.
        /// </summary>
        private string TakeScreenshot()
        {
            var screenshotPath = System.IO.Path.Combine(Toolkit.PublicAppFolderPath(), "ActivityTracker-Screenshot.jpg");

            //Remove previous screenshot
            if (System.IO.File.Exists(screenshotPath))
            {
                // Deleting the old file first is required because the stream below opens with
                // CreateNew, which throws if the file exists.
                System.IO.File.Delete(screenshotPath);
            }
            View rootView = Window.DecorView.RootView;

            Bitmap bitmap = Bitmap.CreateBitmap(rootView.Width, rootView.Height, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            rootView.Draw(canvas);

            var screenshotFile = new System.IO.FileInfo(screenshotPath);
            // Creates the folder if it is missing before writing into it.
            screenshotFile.Directory.Create();

            try
            {
                using (var fs = new System.IO.FileStream(screenshotPath, System.IO.FileMode.CreateNew))
                {
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, fs);
                }
            }
            catch (System.Exception ex)
            {
                Toolkit.Log("Screenshot Save exception: " + ex?.ToString());
            }

            return screenshotPath;
        }
        private void Share()
        {
            // Create the screenshot to the current path & return the path in the event handler.
            // Share image so user can deal with it however.
            Java.IO.File f = new Java.IO.File(TakeScreenshot());

            // Shares the screenshot as a content Uri from FileProvider, so the receiving app can
            // read it without direct file-path access. A chooser lets the user pick the target,
            // and failures to start it are logged.
            Intent share = new Intent(Intent.ActionSend);

            share.SetType("image/jpeg");
            share.PutExtra(Intent.ExtraStream, FileProvider.GetUriForFile(ApplicationContext, "com.zenmezo.ActivityTracker.fileprovider", f));

            try
            {
                StartActivity(Intent.CreateChooser(share, "Share"));
            }
            catch(System.Exception ex)
            {
                Toolkit.Log($"Share exception: {ex}");
            }
        }
        /// <summary>
        /// The share item closes the drawer without animation and every other item animates it
        /// closed, then the item id picks the action.
        /// </summary>
        private void OnClickMenuItem(object sender, AdapterView.ItemClickEventArgs args)
        {
            MenuItem selectedItem = (MenuItem)listMenu.GetItemAtPosition(args.Position);

            if (selectedItem.Id == 0)
                drawerLayout.CloseDrawer(Android.Support.V4.View.GravityCompat.Start, false);
            else
                drawerLayout.CloseDrawer(Android.Support.V4.View.GravityCompat.Start);

            switch (selectedItem.Id)
            {
                case 0:
                    int storagePermission = 0, writePermission = 0;
                    if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
                    {
                        writePermission = (int)CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage);
                        storagePermission = (int)CheckSelfPermission(Android.Manifest.Permission.ReadExternalStorage);
                    }
                    else
                    {
                        writePermission = PermissionChecker.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage);
                        storagePermission = PermissionChecker.CheckSelfPermission(this, Android.Manifest.Permission.ReadExternalStorage);
                    }

                    // Share runs only when both storage permissions are granted. Otherwise they
                    // are requested on Android M and later, and OnRequestPermissionsResult
                    // continues the share.
                    if (writePermission == (int)Android.Content.PM.Permission.Granted && 
                        storagePermission == (int)Android.Content.PM.Permission.Granted)
                    {
                        // We have permission, take picture.
                        Share();
                    }
                    else
                    {
                        // Request permissions
                        string[] perms = new string[] {
                            Android.Manifest.Permission.ReadExternalStorage,
                            Android.Manifest.Permission.WriteExternalStorage
                        };

                        if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                        {
                            RequestPermissions(perms, REQUEST_CODE_READ_WRITE_STORAGE_PERMISSION);
                        }
                    }
                    break;
                case 1:
                    movedToNewActivity = true;
                    var tutorialActivity = new Intent(this, typeof(ActivityTutorial));
                    StartActivity(tutorialActivity);
                    break;
                case 2:
                    var helpIntent = new Intent(Intent.ActionView, Uri.Parse("https://app-site.example/help-android.html"));
                    StartActivity(helpIntent);
                    break;
                case 3:
                    var policyIntent = new Intent(Intent.ActionView, Uri.Parse("https://app-site.example/privacy-policy.html"));
                    StartActivity(policyIntent);
                    break;
                case 4:
                    Toolkit.SendEmail(this, "support@app-site.example");
                    break;
                // Each social item first tries the native app, limited to its package. If that app
                // is missing, StartActivity throws and the catch opens the web page instead.
                case 5:
                    try
                    {
                        Intent twitterIntent = new Intent(Intent.ActionView, Uri.Parse("twitter://user?screen_name=SampleAppAccount"));
                        twitterIntent.SetPackage("com.twitter.android");
                        StartActivity(twitterIntent);
                    }
                    catch
                    {
                        StartActivity(new Intent(Intent.ActionView, Uri.Parse("https://twitter.com/SampleAppAccount")));
                    }
                    break;
                case 6:
                    try
                    {
                        Intent facebookIntent = new Intent(Intent.ActionView, Uri.Parse("fb://page/100000000000000"));
                        facebookIntent.SetPackage("com.facebook.katana");
                        StartActivity(facebookIntent);
                    }
                    catch
                    {
                        StartActivity(new Intent(Intent.ActionView, Uri.Parse("https://www.facebook.com/100000000000000")));
                    }
                    break;
                case 7:
                    try
                    {
                        Intent instagramIntent = new Intent(Intent.ActionView, Uri.Parse("instagram://user?username=sampleappaccount"));
                        instagramIntent.SetPackage("com.instagram.android");
                        StartActivity(instagramIntent);
                    }
                    catch
                    {
                        StartActivity(new Intent(Intent.ActionView, Uri.Parse("https://www.instagram.com/sampleappaccount/")));
                    }
                    break;
                case 8:
                    OpenSettingsActivity();
                    break;
                case 9:
                    movedToNewActivity = true;
                    var aboutActivity = new Intent(this, typeof(ActivityAbout));
                    StartActivity(aboutActivity);
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Banner listener that holds the activity so it can reach AdContainer. Ad callbacks are
        /// marshalled to the UI thread before touching views.
        /// </summary>
        private class AdListener : Android.Gms.Ads.AdListener
        {
            ActivityMain Main;

            public AdListener(ActivityMain innerMain)
            {
                Main = innerMain;
            }

            public override void OnAdLoaded()
            {
                Toolkit.Log("ActivityMain.AdListener");

                base.OnAdLoaded();

                Main.RunOnUiThread(()=>
                {
                    Main.AdContainer.Visibility = ViewStates.Visible;
                    // Fades the container in over 500 ms once an ad has loaded.
                    Main.AdContainer.Animate().Alpha(1.0f).SetDuration(500);
                });
            }

            public override void OnAdFailedToLoad(int errorCode)
            {
                Toolkit.Log("ActivityMain.AdListener");

                Main.RunOnUiThread(() =>
                {
                    // On failure the container is hidden again so an empty area is not shown.
                    Main.AdContainer.Visibility = ViewStates.Invisible;
                    Main.AdContainer.Alpha = 0.0f;
                });
            }
        }
        /// <summary>
        /// The first call requests and loads an ad, attaches the listener and sets adCreated. Later
        /// calls, such as on ResumeAds, only show the container and fade it in.
        /// </summary>
        private void InitAdBanner()
        {
            Toolkit.Log("");

            if (adCreated)
            {
                AdContainer.Visibility = ViewStates.Visible;
                AdContainer.Animate().Alpha(1.0f).SetDuration(500);
                return;
            }

            AdRequest adRequest = new AdRequest.Builder().Build();
            bannerView.LoadAd(adRequest);
            bannerView.AdListener = new AdListener(this);
            adCreated = true;
        }
        
        /// <summary>
        /// System.Timers fires on a thread-pool thread, so every branch that touches views or
        /// dialogs goes through RunOnUiThread. The timer is identified by comparing the sender
        /// reference.
        /// </summary>
        private void OnTimedEvent(object sender, ElapsedEventArgs e)
        {
            // Timer for adMain after 5 seconds
            if (sender == timerAdShowup)
            {
                this.RunOnUiThread(InitAdBanner);
            }
            else if(sender == timerAdClosed)
            {
                // Ads resume after the three-minute pause only if the app is still not pro. The
                // broadcast reaches the ResumeAds handler registered in OnCreate.
                if (!AppState.Get.ProVersion)
                {
                    SendBroadcast(new Intent("ResumeAds"));
                }
            }
            else if(sender == timerReviewShowup)
            {
                this.RunOnUiThread(() => reviewRequest.Ping(this));
            }
            else if(sender == timerHelpAccuracy)
            {
                // Builds the accuracy help alert with a "learn more" action that opens the help
                // page and a cancel action that does nothing. An exception from Show is logged,
                // not rethrown.
                this.RunOnUiThread(() => {
                    string title = GetString(Resource.String.accuracy_help_title);
                    string content = GetString(Resource.String.accuracy_help_content);
                    CustomAlert alert = new CustomAlert(this, title, content, CustomAlertTypes.Default);

                    alert.AddAction(GetString(Resource.String.learn_more), () => {
                        var helpIntent = new Intent(Intent.ActionView, Uri.Parse("https://app-site.example/help-android.html"));
                        StartActivity(helpIntent);
                    });
                    alert.AddAction(GetString(Resource.String.alert_button_cancel), () => { });
                    try
                    { 
                        alert.Show(); } catch (Exception ex) { Toolkit.Log($"ActivityMain.OnTimedEvent. Exception raised: {ex}"); } });
            }
        }
    }
}
