/*
 * Shows weekly step totals from AppState.Get.WeeksArray as a horizontally scrolling bar chart
 * drawn by CustomCastles, and reports the user's choice to the calling activity through SetResult
 * before finishing. On the first resume, OnResume fills five parallel per-week lists, styles the
 * labels, builds the scroll view and renders 14 bars; later resumes only rebind the handlers that
 * OnPause removed. Releasing a touch cycles the unit between steps, km and kcal, a long press
 * returns the tapped week's day index, and the progress label asks for the month view. Reaching
 * the left edge rebuilds the chart once with every week. Non-pro users get a banner that
 * "PauseAds" and "ResumeAds" broadcasts hide and restore.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Ads;
using Android.OS;
using Android.Views;
using System.Collections.Generic;
using System.Globalization;
using ActivityTracker.Engine;
using Android.Widget;
using ActivityTracker.Business;
using Plugin.InAppBilling;

namespace ActivityTracker.Interface
{
	[Activity(Label = "ActivityWeeks",
		ScreenOrientation = ScreenOrientation.Portrait,
		Theme = "@android:style/Theme.NoTitleBar")]
	public class ActivityWeeks : Activity, Android.Views.GestureDetector.IOnGestureListener
	{
		private Toolkit.HiddenReference<GestureDetector> gestureDetector;

		RelativeLayout castleScrollViewContainer;
		/// <summary>
		/// Replaced on every GenerateCastles call, so the touch handlers and OnLongPress always
		/// reach the chart from the latest build.
		/// </summary>
		private CustomCastles customCastles;
		//Values
		private bool firstDataBatch = true;
		//DEFAULT
		private int castleType = 1;
		//DEFAULT
		private int visibleCastles = 7;

		//DEFAULT
		private int castleLabelTopType = 1;
		private CastleScrollView castleScrollView;

		private LinearLayout layout;
		private LayoutInflater inflater;
		private View rowView;
		/// <summary>
		/// Chart width before the full rebuild; OnScrollViewLayoutChange subtracts it from the new
		/// width to choose the scroll position.
		/// </summary>
		private int previousContentWidth;

		/// <summary>
		/// Set in OnPause, so the next OnResume skips rebuilding the chart and only rebinds
		/// handlers.
		/// </summary>
		private bool movedToNewActivity;
		/// <summary>
		/// Week of the current year modulo 13, handed to CustomCastles.Initialize together with the
		/// constant 13.
		/// </summary>
		private int separatorOffset;

		private ProgressBar progressBar;
		private LinearLayout alertDialogContainer;
		private AlertDialog alertDialog;

		/// <summary>
		/// Five lists run in parallel, one entry per week: entry x describes WeeksArray[Count - 1 -
		/// x].
		/// </summary>
		private List<float> castleDataValues;
		private List<string> castleDataSteps;
		private List<string> castleDataDistance;
		private List<string> castleDataCalories;
		private List<string> castleDataBottomText;

		private ImageView buttonClose;
		private TextView labelTitle;
		private TextView labelInformationType;
		private TextView labelProgressTitle;

		private AdView bannerView;
		/// <summary>
		/// Once the banner is fully set up, InitAdBanner only fades the existing container back in.
		/// </summary>
		private bool adCreated;
		/// <summary>
		/// Stays null for pro users, which is why OnDestroy checks it before unregistering.
		/// </summary>
		private BroadcastCenter broadcastReceiver;

		private RelativeLayout bannerAdLayout;
		private LinearLayout adContainer;


		/// <summary>
		/// Gets or sets the banner ad layout.
		/// </summary>
		/// <value>The banner ad layout.</value>
		public RelativeLayout BannerAdLayout
		{
			get
			{
				return bannerAdLayout;
			}
			set
			{
				bannerAdLayout = value;
			}
		}

		/// <summary>
		/// Gets or sets the ad container.
		/// </summary>
		/// <value>The ad container.</value>
		public LinearLayout AdContainer
		{
			get
			{
				return adContainer;
			}
			set
			{
				adContainer = value;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{	
			base.OnCreate(savedInstanceState);

			SetContentView(Activitytracker.Android.Resource.Layout.Weeks);

			gestureDetector = new Toolkit.HiddenReference<GestureDetector>();
			// This activity is the detector's listener, and OnCustomCastlesTouch feeds it every
			// touch event, which is how OnLongPress gets called.
			gestureDetector.Value = new GestureDetector(this, this);

			// Pro users get the ad space collapsed to zero height and an empty banner layout, and
			// no broadcast receiver is registered.
			if (AppState.Get.ProVersion)
			{
				LinearLayout adSpaceLayout = FindViewById<LinearLayout>(Activitytracker.Android.Resource.Id.adSpaceLayout);
				adSpaceLayout.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0);

				BannerAdLayout = FindViewById<RelativeLayout>(Activitytracker.Android.Resource.Id.bannerAdLayout);
				BannerAdLayout.RemoveAllViews();
			}
			else
			{
				InitAdBanner();

				//Pause Banner Ad
				broadcastReceiver = new BroadcastCenter();
				// One receiver object is registered for both "PauseAds" and "ResumeAds"; the
				// single UnregisterReceiver call in OnDestroy removes both registrations.
				RegisterReceiver(broadcastReceiver, new IntentFilter("PauseAds"));
				broadcastReceiver.PauseAdsReceived += delegate
				{
					Toolkit.Log("ActivityWeeks.PauseAds");

					//Ajust AdSpaceLayout height
					if (AppState.Get.ProVersion)
					{
						LinearLayout adSpaceLayout = FindViewById<LinearLayout>(Activitytracker.Android.Resource.Id.adSpaceLayout);
						adSpaceLayout.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, 0);
					}

					// Zero alpha is the starting point InitAdBanner's early-return path fades
					// from, reaching 1 over 500 ms.
					AdContainer.Visibility = ViewStates.Invisible;
					AdContainer.Alpha = 0f;
				};
				//Resume Banner Ad
				RegisterReceiver(broadcastReceiver, new IntentFilter("ResumeAds"));
				broadcastReceiver.ResumeAdsReceived += delegate
				{
					Toolkit.Log("ActivityWeeks.ResumeAds");

					// If the banner was built before, this only reveals it; otherwise the full
					// setup runs now, unless AppState.Get.PauseAds is still set.
					InitAdBanner();
				};
			}
		}	

		protected override void OnResume()
		{	
			base.OnResume();

			// Coming back from another screen keeps the chart and scroll position already built,
			// and only restores the handlers OnPause removed.
			if (movedToNewActivity)
			{
				BindHandlers();
				return;
			}

			BitmapFactory.Options options = new BitmapFactory.Options();
			// Without scaling, the icon sheet keeps its pixel size, so the crop offsets computed
			// from iconSize below land on the intended tile.
			options.InScaled = false;
			Bitmap iconsBitmap = Toolkit.GetIconsBitmap(this, options);

			// The density is rounded before it is used. For example, 2.625 becomes 3, so iconSize
			// is 90 and the close icon is the 90×90 tile starting at (90, 0).
			float density = (float)Math.Round(Resources.DisplayMetrics.Density);
			float iconSize = 30f * density;

			buttonClose = FindViewById<ImageView>(Activitytracker.Android.Resource.Id.buttonClose);
			buttonClose.SetImageBitmap(Bitmap.CreateBitmap(iconsBitmap, (int)(iconSize * 1), (int)(iconSize * 0),
			                                               (int)iconSize, (int)iconSize));


			buttonClose.Click += delegate
			{
				// Finishing without SetResult hands the caller the default canceled result.
				Finish();
			};

			//Alert Dialog
			progressBar = new ProgressBar(this);
			progressBar.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
			progressBar.Indeterminate = true;

			alertDialogContainer = new LinearLayout(this);
			alertDialogContainer.AddView(progressBar);

			AlertDialog.Builder alert = new AlertDialog.Builder(this);
			alert.SetTitle("ActivityTracker");
			alert.SetMessage(Resources.GetString(Activitytracker.Android.Resource.String.processing_dialog_message));
			alert.SetView(alertDialogContainer);
			alertDialog = alert.Create();

			//Castles configuration
			DateTimeFormatInfo dateTimeFormatInfo = DateTimeFormatInfo.CurrentInfo;
			Calendar calendar = dateTimeFormatInfo.Calendar;

			// The week uses the current culture's week rule and first weekday; for week 27 the
			// offset is 27 % 13 = 1.
			separatorOffset = (calendar.GetWeekOfYear(DateTime.Now, dateTimeFormatInfo.CalendarWeekRule,
			                                          dateTimeFormatInfo.FirstDayOfWeek)) % 13;

			// The lists are pre-sized to the week count, so the loop can assign each index x
			// directly.
			castleDataValues = Enumerable.Repeat(0f, AppState.Get.WeeksArray.Count).ToList();
			castleDataSteps = Enumerable.Repeat("", AppState.Get.WeeksArray.Count).ToList();
			castleDataDistance = Enumerable.Repeat("", AppState.Get.WeeksArray.Count).ToList();
			castleDataCalories = Enumerable.Repeat("", AppState.Get.WeeksArray.Count).ToList();
			castleDataBottomText = Enumerable.Repeat("", AppState.Get.WeeksArray.Count).ToList();

			for (int x = 0; x < AppState.Get.WeeksArray.Count; x++)
			{
				// Reads the weeks back to front: with 20 weeks, x = 0 reads index 19 and x = 19
				// reads index 0.
				int index = AppState.Get.WeeksArray.Count - x - 1;
				ATWeek atWeek = AppState.Get.WeeksArray[index];

				int steps = atWeek.steps;
				int week = atWeek.week;
				int year = atWeek.year;

				//Castle 01: Steps
				if (steps > 0)
				{
					// The bar value is a fraction of the weekly target: 35000 steps against a
					// 70000 target gives 0.5. Steps of zero or less stay at 0.
					castleDataValues[x] = (float)steps / AppState.Get.TargetWeeklySteps; // % AND no LABEL
				}
				else 
				{
					castleDataValues[x] = 0f; // % AND no LABEL
				}

				castleDataSteps[x] = Toolkit.FormatNumberByRegion(this, steps, 0);
				// Distance is rounded to one decimal and calories to a whole number before
				// regional formatting.
				castleDataDistance[x] = Toolkit.FormatNumberByRegion(this, (float)Math.Round(Toolkit.DistanceFromSteps(steps), 1)); // >>> Distance.
				castleDataCalories[x] = Toolkit.FormatNumberByRegion(this, (int)Math.Round(Toolkit.CaloriesFromSteps(steps))); // >>> Calories.
				castleDataBottomText[x] = week.ToString() + "/" + year.ToString(); // Bottom caption.
			}
	 
			//Labels
			labelTitle = FindViewById<TextView>(Activitytracker.Android.Resource.Id.labelTitle);
			labelTitle.Text = Resources.GetString(Activitytracker.Android.Resource.String.week);
			labelTitle.Typeface = Toolkit.AvenirDemiBoldFont(this);
			labelTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 25);
			labelTitle.SetTextColor(Color.White);

			labelInformationType = FindViewById<TextView>(Activitytracker.Android.Resource.Id.labelInformationType);
			labelInformationType.Text = Resources.GetString(Activitytracker.Android.Resource.String.steps);
			labelInformationType.Typeface = Toolkit.AvenirMediumFont(this);
			labelInformationType.SetTextSize(Android.Util.ComplexUnitType.Sp, 20);
			labelInformationType.SetTextColor(Color.White);

			labelProgressTitle = FindViewById<TextView>(Activitytracker.Android.Resource.Id.labelProgressTitle);
			labelProgressTitle.Text = Resources.GetString(Activitytracker.Android.Resource.String.progress);
			labelProgressTitle.Typeface = Toolkit.AvenirMediumFont(this);
			labelProgressTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 22);
			labelProgressTitle.SetTextColor(Color.White);

			//Informational text, style & animation.
			UpdateInfoType();

			//We scroll to our destination with a right scroll to check if we are at the end of the available days
			GenerateScrollView();

			inflater = LayoutInflater;

			rowView = inflater.Inflate(Activitytracker.Android.Resource.Layout.customcastles_section, null);
			// The first build renders only 14 bars; OnScrollReachedLeftLimit renders the full list
			// later.
			GenerateCastles(castleScrollView, layout, inflater, rowView, separatorOffset, 14);

			movedToNewActivity = false;

			// Bound last because BindHandlers dereferences labelProgressTitle, castleScrollView
			// and layout, which only exist from this point.
			BindHandlers();
		}

		protected override void OnPause()
		{    
			base.OnPause();
			movedToNewActivity = true;

			// Paired with the BindHandlers call in OnResume's early-return path, so subscriptions
			// are not added twice.
			UnbindHandlers();
		}

		protected override void OnDestroy()
		{
			// Removing a delegate that is no longer subscribed has no effect, so unbinding again
			// after OnPause is harmless.
			UnbindHandlers();

			if (broadcastReceiver != null)
			{
				UnregisterReceiver(broadcastReceiver);
			}

			base.OnDestroy();
		}

		#region IOnGestureListener implementation

		/// <summary>
		/// Called when on down gesture occurs.
		/// </summary>
		/// <param name="e">Touch input event.</param>
		public bool OnDown(MotionEvent e)
		{
			// Returning true claims the touch sequence in the detector's own result value, which
			// OnCustomCastlesTouch ignores.
			return true;
		}

		/// <summary>
		/// Called when on fling gesture occurs.
		/// </summary>
		/// <param name="e1">First touch input event.</param>
		/// <param name="e2">Second touch input event.</param>
		/// <param name="velocityX">Velocity on X axis.</param>
		/// <param name="velocityY">Velocity on Y axis.</param>
		public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
		{
			return false;
		}

		/// <summary>
		/// Called when on long press gesture occurs.
		/// </summary>
		/// <param name="e">Touch input event.</param>
		public void OnLongPress(MotionEvent e)
		{	
			//Locate item
			int tappedCastleIndex = customCastles.GetCastleIdex(e.GetX());
			// A press where no bar is does nothing.
			if (tappedCastleIndex < 0 || tappedCastleIndex >= AppState.Get.WeeksArray.Count)
				return;

			// The bar index is used directly as an index into WeeksArray once it has passed the
			// range check above.
			int weekNumber = AppState.Get.WeeksArray[tappedCastleIndex].week;
			int yearNumber = AppState.Get.WeeksArray[tappedCastleIndex].year;

			Intent returnIntent = new Intent();
			returnIntent.PutExtra("ActivityType", (int)ActivityType.Days);
			// DayIndex is the last DaysArray entry that falls in the tapped week and year, or -1
			// if there is none. The value is passed on unchanged.
			returnIntent.PutExtra("DayIndex", AppState.Get.DaysArray.FindLastIndex(day => day.week == weekNumber && day.year == yearNumber));
			// Animate is sent as the string "False", not as a bool extra.
			returnIntent.PutExtra("Animate", false.ToString());
			// The Days activity type and the day index go back to the caller, which then leaves
			// this screen.
			SetResult(Result.Ok, returnIntent);

			Finish();

			return;
		}

		/// <summary>
		/// Called when on scroll gesture occurs.
		/// </summary>
		/// <param name="e1">First touch input event.</param>
		/// <param name="e2">Second touch input event.</param>
		/// <param name="distanceX">Distance on X axis.</param>
		/// <param name="distanceY">Distance on Y axis.</param>
		public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{	
			return false;
		}

		/// <summary>
		/// Called when on show press gesture occurs.
		/// </summary>
		/// <param name="e">Touch input event.</param>
		public void OnShowPress(MotionEvent e)
		{	
		}

		/// <summary>
		/// Called when on single tap up gesture occurs.
		/// </summary>
		/// <param name="e">Touch input event.</param>
		public bool OnSingleTapUp(MotionEvent e)
		{
			return false;
		}

		#endregion

		#region PRIVATE METHODS

		private void GenerateScrollView()
		{
			castleScrollViewContainer = FindViewById<RelativeLayout>(Activitytracker.Android.Resource.Id.castleScrollViewContainer);
			// Clearing the container makes a rebuild replace the old scroll view instead of
			// stacking a second one.
			castleScrollViewContainer.RemoveAllViews();

			//Activity Tracker code
			LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			layout = new LinearLayout(this);
			layout.LayoutParameters = layoutParams;
			// The horizontal LinearLayout inside the scroll view is the single row that holds the
			// inflated chart.
			layout.Orientation = Android.Widget.Orientation.Horizontal;

			RelativeLayout.LayoutParams scrollViewLayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			castleScrollView = new CastleScrollView(this);
			castleScrollView.LayoutParameters = scrollViewLayoutParameters;
			castleScrollView.VerticalFadingEdgeEnabled = false;
			castleScrollView.HorizontalScrollBarEnabled = false;

			castleScrollViewContainer.AddView(castleScrollView);
			castleScrollView.AddView(layout);
		}

		/// <summary>
		/// Generate declared amount of castles.
		/// </summary>
		private void GenerateCastles(CastleScrollView castleScrollView, LinearLayout layout, LayoutInflater inflater, View rowView, 
		                             int separatorOffset, int renderedCastlesCount, bool animate = true)
		{
			// Emptying the layout first leaves rowView as its only child.
			layout.RemoveAllViews();

			customCastles = rowView.FindViewById<CustomCastles>(Activitytracker.Android.Resource.Id.castle);
			// Passes the parallel lists along with chart type 1, 7 visible bars, the weekly
			// target, 13 with separatorOffset, and how many bars to render. The left-limit rebuild
			// passes animate as false.
			customCastles.Initialize(Resources.DisplayMetrics, castleDataValues, castleDataSteps, castleDataDistance, castleDataCalories, 
			                         castleDataBottomText, castleType, visibleCastles, AppState.Get.TargetWeeklySteps, true, 13, 
			                         separatorOffset, renderedCastlesCount, animate);

			layout.AddView(rowView);
		}

		/// <summary>
		/// Binds the UI handlers.
		/// </summary>
		private void BindHandlers()
		{
			labelProgressTitle.Click += OnLabelProgressClick;

			//Castle
			castleScrollView.LayoutChange += OnScrollViewLayoutChange;
			castleScrollView.ScrollChanged += OnScrollChanged;
			castleScrollView.ScrollReachedLeftLimit += OnScrollReachedLeftLimit;

			// The same count test appears in UnbindHandlers. The count never changes after
			// OnResume, so touch is always unbound from the same view it was bound to: the scroll
			// view below 7 weeks, the inner layout otherwise.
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
		/// Unbinds the UI handlers.
		/// </summary>
		private void UnbindHandlers()
		{
			labelProgressTitle.Click -= OnLabelProgressClick;

			//Castle
			castleScrollView.LayoutChange -= OnScrollViewLayoutChange;
			castleScrollView.ScrollChanged -= OnScrollChanged;
			castleScrollView.ScrollReachedLeftLimit -= OnScrollReachedLeftLimit;

			if (castleDataValues.Count < 7)
			{
				castleScrollView.Touch -= OnCustomCastlesTouch;
			}
			else 
			{
				layout.Touch -= OnCustomCastlesTouch;
			}
		}

		private void OnLabelProgressClick(object sender, EventArgs e)
		{
			Intent returnIntent = new Intent();
			// Tapping the progress label asks the caller to switch to the month view.
			returnIntent.PutExtra("ActivityType", (int)ActivityType.Months);
			SetResult(Result.Ok, returnIntent);
			Finish();
		}

		private void OnScrollViewLayoutChange(object sender, View.LayoutChangeEventArgs e)
		{
			if (firstDataBatch)
			{
				// On the first build, the view jumps to the right end of the chart.
				castleScrollView.FullScroll(FocusSearchDirection.Right);
			}
			else 
			{
				// After the rebuild, the scroll offset equals the width the chart gained: growing
				// from 1400 to 3000 pixels sets ScrollX to 1600.
				castleScrollView.ScrollX = customCastles.Width - previousContentWidth;
			}
		}

		private void OnScrollChanged(object sender, EventArgs e)
		{	
		}

		private void OnScrollReachedLeftLimit(object sender, EventArgs e)
		{
			Toolkit.Log("Max Left");

			// With 14 or fewer weeks, every bar is already rendered and there is nothing to add.
			if (castleDataValues.Count <= 14)
			{
				return;
			}

			//We've reached the LEFT limit, attach more views to the container list
			if (firstDataBatch)
			{
				// Handlers must come off the old scroll view and layout before GenerateScrollView
				// replaces them; otherwise UnbindHandlers would later target only the new views.
				UnbindHandlers();

				// Captured before the rebuild so OnScrollViewLayoutChange can restore the offset
				// once the wider chart is laid out.
				previousContentWidth = customCastles.Width;

				rowView = inflater.Inflate(Activitytracker.Android.Resource.Layout.customcastles_section, null);

				// Resets the unit label to steps for the rebuilt chart.
				castleLabelTopType = 1;
				UpdateInfoType();

				GenerateScrollView();

				GenerateCastles(castleScrollView, layout, inflater, rowView, 
				                separatorOffset, castleDataValues.Count, false);

				// Clearing the flag makes this the only rebuild. Later left-limit events just log,
				// and later layout changes reapply the offset.
				firstDataBatch = false;

				BindHandlers();
			}
		}

		private void OnCustomCastlesTouch(object sender, View.TouchEventArgs e)
		{
			switch (e.Event.Action)
			{
				case MotionEventActions.Up:

					// Each release advances the unit 1 → 2 → 3 → 1; from 3 it reaches 4 and wraps
					// back to 1.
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

			// Every event, including Up, reaches the gesture detector, so long presses still work
			// while releases cycle the unit.
			gestureDetector.Value.OnTouchEvent(e.Event);
		}

		private void UpdateInfoType()
		{
			// Any value outside 1 to 3 leaves the label text unchanged.
			switch (castleLabelTopType)
			{
				case 1: // Steps
					labelInformationType.Text = Resources.GetString(Activitytracker.Android.Resource.String.steps);
					break;
				
				case 2: // KM
					labelInformationType.Text = Resources.GetString(Activitytracker.Android.Resource.String.km);
					break;
				
				case 3: // Kcal
					labelInformationType.Text = Resources.GetString(Activitytracker.Android.Resource.String.kcal);
					break;
			}
		}

		private void InitAdBanner()
		{
			Toolkit.Log("");

			AdContainer = FindViewById<LinearLayout>(Activitytracker.Android.Resource.Id.monkh232);

			// An ad that was already built is shown again with a 500 ms fade-in, without a new
			// request.
			if (adCreated)
			{
				AdContainer.Visibility = ViewStates.Visible;
				AdContainer.Animate().Alpha(1f).SetDuration(500);
				return;
			}

			BannerAdLayout = FindViewById<RelativeLayout>(Activitytracker.Android.Resource.Id.bannerAdLayout);

			// The container stays hidden until AdListener.OnAdLoaded reveals it.
			AdContainer.Visibility = ViewStates.Invisible;
			AdContainer.Alpha = 0f;

			// adCreated stays false on this path, so a later "ResumeAds" broadcast performs the
			// full setup.
			if (AppState.Get.PauseAds)
			{
				return;
			}

			bannerView = FindViewById<AdView>(Activitytracker.Android.Resource.Id.adView);
			ImageView closeBanner = FindViewById<ImageView>(Activitytracker.Android.Resource.Id.close);
			AdRequest adRequest = new AdRequest.Builder().Build();
			bannerView.LoadAd(adRequest);

			bannerView.AdListener = new AdListener(this);

			CustomAd customAds = new CustomAd(this);
			// Places the close icon 30 × ScaledDensity pixels from the right screen edge and gives
			// it the same icon tile as buttonClose.
			customAds.Initialize(ref closeBanner);

			//Open store on empty space click
			PlaceholderAd placeholderAd = FindViewById<PlaceholderAd>(Activitytracker.Android.Resource.Id.holder);
			// A tap on the placeholder or on the close icon opens the purchase dialog.
			placeholderAd.Click += delegate
			{
				Transactions transactions = new Transactions();
				transactions.ShowPurchaseDialog(this);
			};

			//Open store on close button click
			closeBanner.Click += delegate
			{
				Transactions transactions = new Transactions();
				transactions.ShowPurchaseDialog(this);
			};

			// Set only after a complete setup, so paused attempts can be repeated.
			adCreated = true;
		}
			
		/// <summary>
		/// Private class for handling Google AdMon events
		/// </summary>
		class AdListener : global::Android.Gms.Ads.AdListener
		{
			/// <summary>
			/// Activity whose AdContainer the callbacks show or hide on the UI thread.
			/// </summary>
			ActivityWeeks main;

			/// <summary>
			/// Initializes a new instance of the <see cref="ActivityTracker.Interface.ActivityWeeks+AdListener"/> class
			/// </summary>
			/// <param name="innerMain">Inner main.</param>
			public AdListener(ActivityWeeks innerMain)
			{
				main = innerMain;
			}

			/// <summary>
			/// Called when an ad is loaded.
			/// </summary>
			public override void OnAdLoaded()
			{
				Toolkit.Log("ActivityWeeks.AdListener");

				base.OnAdLoaded();

				//By convention, UI-related calls must be made on the UI thread, which for Android is the thread the activity's 
				//UI components are created on (or in this case our main method). This means we have to call RunOnUiThread 
				//before making UI updates, because the code that triggers it here will be running on a different thread.
				main.RunOnUiThread(delegate
					{
						// A loaded ad fades its container from the zero alpha set in InitAdBanner
						// up to full opacity.
						main.AdContainer.Visibility = ViewStates.Visible;
						main.AdContainer.Animate().Alpha(1f).SetDuration(500);
					});
			}

			/// <summary>
			/// Called when an ad could not be loaded.
			/// </summary>
			/// <param name="errorCode">Error code.</param>
			public override void OnAdFailedToLoad(int errorCode)
			{
				Toolkit.Log("ActivityWeeks.AdListener");

				main.RunOnUiThread(
					delegate
					{
						// A failed load keeps the container hidden with zero alpha, the same state
						// the PauseAds handler sets.
						main.AdContainer.Visibility = ViewStates.Invisible;
						main.AdContainer.Alpha = 0f;
					});
			}
		}

		#endregion
	}
}
