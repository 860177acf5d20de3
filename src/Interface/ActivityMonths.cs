/*
 * Shows step totals per month as a horizontally scrolling bar chart (a CustomCastles view inside a
 * CastleScrollView), with an optional ad banner below it. OnResume turns AppState.Get.MonthsArray
 * into parallel lists of bar heights and labels, builds the scroll view, and renders the first 14
 * bars. Scrolling to the left edge re-renders every month once. Tapping cycles the top labels
 * between steps, distance and calories. A long press returns a day index to the caller and closes
 * the screen. OnPause sets movedToNewActivity, so a later OnResume only reattaches the handlers
 * that OnPause removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using ActivityTracker.Business;
using ActivityTracker.Engine;

using static ActivityTracker.Toolkit;

namespace ActivityTracker.Interface
{
	[Activity(Label = "ActivityMonths", Theme = "@android:style/Theme.NoTitleBar", ScreenOrientation=ScreenOrientation.Portrait)]
	public class ActivityMonths : Activity, GestureDetector.IOnGestureListener
	{
		/// <summary>
		/// Gets every touch event from OnCustomCastlesTouch and calls OnLongPress when it detects a
		/// long press.
		/// </summary>
		private HiddenReference<GestureDetector> gestureDetector;
		RelativeLayout castleScrollViewContainer;
		/// <summary>
		/// The chart found inside rowView; GenerateCastles replaces it, and OnLongPress, the label
		/// updates and the scroll offset always use the latest one.
		/// </summary>
		CustomCastles customCastles;
		CastleScrollView castleScrollView;
		LinearLayout layout;
		LayoutInflater inflater;
		View rowView;
		/// <summary>
		/// Chart width saved just before the full re-render, so OnScrollViewLayoutChange can shift
		/// the view by the width that was added.
		/// </summary>
		int previousContentWidth;

		/// <summary>
		/// Set in OnPause; when OnResume finds it true, the views and data already exist and are
		/// not rebuilt.
		/// </summary>
		bool movedToNewActivity;

		int separatorOffset;
		/// <summary>
		/// True while only the first 14 bars are rendered; it is cleared after the single full
		/// re-render in OnScrollReachedLeftLimit.
		/// </summary>
		bool firstDataBatch = true;
		int castleType = 2;
		int visibleCastles = 7;
		/// <summary>
		/// Cycled 1→2→3→1 by each touch Up in OnCustomCastlesTouch.
		/// </summary>
		int castleLabelTopType = 1; //1-steps,2-distance,3-calories

		/// <summary>
		/// Integer division of the weekly target, e.g. 70000 / 7 = 10000; it is the divisor for
		/// every bar height.
		/// </summary>
		int targetDailySteps;
		ProgressBar progressBar;
		LinearLayout alertDialogContainer;
		AlertDialog alertDialog;

		/// <summary>
		/// These five lists run in parallel, with one entry per month and the same order, and they
		/// are passed together to CustomCastles.Initialize.
		/// </summary>
		List<float> castleDataValues;
		List<string> castleDataSteps;
		List<string> castleDataDistance;
		List<string> castleDataCalories;
		List<string> castleDataBottomText;

		ImageView buttonClose;
		TextView labelTitle;
		TextView labelInformationType;

		AdView bannerView;

		public RelativeLayout BannerAdLayout { get; set; }
		public LinearLayout AdContainer { get; set; }

		/// <summary>
		/// Makes the full banner setup run only once; later InitAdBanner calls only show the
		/// container again.
		/// </summary>
		bool adCreated;

		BroadcastCenter broadcastReceiver;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.ActivityMonths);

			gestureDetector = new HiddenReference<GestureDetector>();
			gestureDetector.Value = new GestureDetector(this, this);
			// Without the pro version, the banner is set up and the screen listens for the
			// PauseAds and ResumeAds broadcasts.
			if (!AppState.Get.ProVersion)
			{
				InitAdBanner();
				broadcastReceiver = new BroadcastCenter();
				RegisterReceiver(broadcastReceiver, new IntentFilter("PauseAds"));
				broadcastReceiver.PauseAdsReceived += (sender, e) =>
				{
					Toolkit.Log("ActivityMonths.PauseAds");
					AdContainer.Visibility = ViewStates.Invisible;
					AdContainer.Alpha = 0f;
					// If pro was bought while ads were paused, the banner area is also collapsed,
					// as in the pro branch below.
					if (AppState.Get.ProVersion)
					{
						RelativeLayout ContentWithBannerLayout = FindViewById<RelativeLayout>(Resource.Id.ContentWithBannerLayout);
						ContentWithBannerLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 0.25f);
						BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.BannerAdLayout);
						BannerAdLayout.RemoveAllViews();
					}
				};
				// The same receiver instance is registered for a second action; both events are
				// raised by it.
				RegisterReceiver(broadcastReceiver, new IntentFilter("ResumeAds"));
				broadcastReceiver.ResumeAdsReceived += (sender, e) =>
				{
					Toolkit.Log("ActivityMonths.ResumeAds");
					InitAdBanner();
				};
			}
			else
			{
				// With the pro version, the banner's space is collapsed and its views are removed.
				RelativeLayout ContentWithBannerLayout = FindViewById<RelativeLayout>(Resource.Id.ContentWithBannerLayout);
				ContentWithBannerLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0, 0.25f);
				BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.BannerAdLayout);
				BannerAdLayout.RemoveAllViews();
			}
		}

		protected override void OnResume()
		{
			base.OnResume();

			// Coming back from OnPause, everything built below still exists, so only the handlers
			// are reattached.
			if (movedToNewActivity)
			{
				BindHandlers();
				return;
			}

			// InScaled = false keeps the icon sheet at its pixel size, so the crop below can step
			// through it in cells of 30 × density.
			BitmapFactory.Options options = new BitmapFactory.Options();
			options.InScaled = false;
			Bitmap icons = Toolkit.GetIconsBitmap(this, options);

			// With density 3, iconSize is 90, and the close icon is cropped from x=90, y=0 at
			// 90×90: the second cell of the first row.
			float densityFactor = (float)Math.Round(Resources.DisplayMetrics.Density);
			float iconSize = 30 * densityFactor;

			buttonClose = FindViewById<ImageView>(Resource.Id.ButtonClose);
			buttonClose.SetImageBitmap(Bitmap.CreateBitmap(icons, (int)(1 * iconSize), (int)(0 * iconSize), (int)iconSize, (int)iconSize));
			buttonClose.Click += (a, b) => { Finish(); };

			progressBar = new ProgressBar(this);
			progressBar.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			progressBar.Indeterminate = true;
			alertDialogContainer = new LinearLayout(this);
			alertDialogContainer.AddView(progressBar);
			AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(this);
			alertDialogBuilder.SetTitle("ActivityTracker");
			alertDialogBuilder.SetMessage(Resources.GetString(Resource.String.loading_data));
			alertDialogBuilder.SetView(alertDialogContainer);
			alertDialog = alertDialogBuilder.Create();


			targetDailySteps = AppState.Get.TargetWeeklySteps / 7;

			// The lists are pre-filled to MonthsArray.Count so the loop can assign by index.
			castleDataValues = Enumerable.Repeat(0.0f, AppState.Get.MonthsArray.Count).ToList();
			castleDataSteps = Enumerable.Repeat("", AppState.Get.MonthsArray.Count).ToList();
			castleDataDistance = Enumerable.Repeat("", AppState.Get.MonthsArray.Count).ToList();
			castleDataCalories = Enumerable.Repeat("", AppState.Get.MonthsArray.Count).ToList();
			castleDataBottomText = Enumerable.Repeat("", AppState.Get.MonthsArray.Count).ToList();

			for (int i = 0; i < AppState.Get.MonthsArray.Count; i++)
			{
				// Reverses the order: with Count 3, i=0 reads element 2 and i=2 reads element 0.
				int index = AppState.Get.MonthsArray.Count - i - 1;

				ATMonth month = AppState.Get.MonthsArray[index];
				int steps = month.steps;
				int monthNumber = month.month;
				int yearNumber = month.year;

				if (steps > 0)
				{
					// Height as a ratio to the daily target, e.g. 250000 steps / 10000 = 25.0.
					castleDataValues[i] = (float)steps / targetDailySteps;
				}
				else
				{
					castleDataValues[i] = 0.0f;
				}
				// e.g. 12345 steps → 12.345 → rounded to 12.3 → "12.3K".
				double stepsInThousands = Math.Round((steps / 1000.0), 1);
				castleDataSteps[i] = ($"{stepsInThousands}K");
				castleDataDistance[i] = Toolkit.FormatNumberByRegion(this, (float)(Math.Round(Toolkit.DistanceFromSteps(steps), 1)), 0);
				castleDataCalories[i] = Toolkit.FormatNumberByRegion(this, (int)(Math.Round(Toolkit.CaloriesFromSteps(steps))));
				// The bottom label is "month/year", built from the month's own numbers.
				castleDataBottomText[i] = ($"{monthNumber}/{yearNumber}");
			}

			labelTitle = FindViewById<TextView>(Resource.Id.LabelTitle);
			labelInformationType = FindViewById<TextView>(Resource.Id.LabelInformationType);

			labelTitle.Text = Resources.GetString(Resource.String.months);
			labelTitle.Typeface = Toolkit.AvenirDemiBoldFont(this);
			labelTitle.SetTextSize(ComplexUnitType.Sp, 25);
			labelTitle.SetTextColor(Color.White);

			labelInformationType.Text = Resources.GetString(Resource.String.steps);
			labelInformationType.Typeface = Toolkit.AvenirMediumFont(this);
			labelInformationType.SetTextSize(ComplexUnitType.Sp, 20);
			labelInformationType.SetTextColor(Color.White);

			// Sets the header from castleLabelTopType, which is still 1 (steps) on the first
			// build.
			UpdateInfoType();

			// This must run before GenerateCastles and BindHandlers, because it creates the layout
			// and castleScrollView that both of them use.
			GenerateScrollView();

			inflater = LayoutInflater;
			rowView = inflater.Inflate(Resource.Layout.ActivityMonth, null);

			separatorOffset = DateTime.Now.Month;

			// Only 14 bars are rendered at first; the rest wait until the user scrolls to the left
			// edge.
			GenerateCastles(castleScrollView, layout, inflater, rowView, separatorOffset, 14);

			movedToNewActivity = false;

			BindHandlers();
		}

		protected override void OnPause()
		{
			base.OnPause();
			movedToNewActivity = true;
			UnbindHandlers();
		}

		/// <summary>
		/// The receiver exists only in the non-pro case, so it is unregistered only when it was
		/// created.
		/// </summary>
		protected override void OnDestroy()
		{
			UnbindHandlers();
			if(broadcastReceiver != null)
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

		public void OnLongPress(MotionEvent e)
		{
			// The chart's index counts from the newest bar on the right, so it is used directly on
			// MonthsArray, which is stored newest first.
			int castleIndex = customCastles.GetCastleIdex(e.GetX());
			// A press where no bar is does nothing.
			if (castleIndex < 0 || castleIndex >= AppState.Get.MonthsArray.Count)
				return;

			int monthNumber = AppState.Get.MonthsArray[castleIndex].month;
			int yearNumber = AppState.Get.MonthsArray[castleIndex].year;

			Intent data = new Intent();
			data.PutExtra("ActivityType", (int)ActivityType.Days);
			// The last day of DaysArray in the tapped month and year, or -1 if there is none; the
			// caller gets it with Result.Ok, and "Animate" is sent as the string form of false.
			data.PutExtra("DayIndex", AppState.Get.DaysArray.FindLastIndex(day => day.month == monthNumber && day.year == yearNumber));
			data.PutExtra("Animate", false.ToString());
			SetResult(Result.Ok, data);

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
		/// Clears the container and builds a new scroll view and horizontal layout, replacing both
		/// fields; the handlers on the old ones must be unbound first.
		/// </summary>
		private void GenerateScrollView()
		{
			castleScrollViewContainer = FindViewById<RelativeLayout>(Resource.Id.CastleScrollViewContainer);

			castleScrollViewContainer.RemoveAllViews();

			LinearLayout.LayoutParams layoutLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);

			layout = new LinearLayout(this);
			layout.LayoutParameters = layoutLayoutParams;
			layout.Orientation = Orientation.Horizontal;

			RelativeLayout.LayoutParams castleScrollViewLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.MatchParent);

			castleScrollView = new CastleScrollView(this);
			castleScrollView.LayoutParameters = castleScrollViewLayoutParams;
			castleScrollView.VerticalFadingEdgeEnabled = false;
			castleScrollView.HorizontalScrollBarEnabled = false;
			

			castleScrollViewContainer.AddView(castleScrollView);
			castleScrollView.AddView(layout);
		}

		/// <summary>
		/// The parameters shadow the fields of the same names; the chart is taken from the given
		/// rowView, so a re-render needs a newly inflated row.
		/// </summary>
		private void GenerateCastles(CastleScrollView castleScrollView, LinearLayout layout, LayoutInflater inflater, View rowView, int separatorOffset, int renderedCastlesCount, bool animate = true)
		{
			layout.RemoveAllViews();

			customCastles = rowView.FindViewById<CustomCastles>(Resource.Id.CustomCastles);
			customCastles.Initialize(
				Resources.DisplayMetrics,
				castleDataValues, castleDataSteps, castleDataDistance, castleDataCalories, castleDataBottomText,
				castleType, visibleCastles, targetDailySteps, false, 12,
				separatorOffset, renderedCastlesCount,
				animate);

			layout.AddView(rowView);
		}

		/// <summary>
		/// With fewer than 7 months the touch handler goes on the scroll view, otherwise on the
		/// inner layout; UnbindHandlers must test the same count to detach from the same view.
		/// </summary>
		private void BindHandlers()
		{
			castleScrollView.LayoutChange += OnScrollViewLayoutChange;
			castleScrollView.ScrollChanged += OnScrollChanged;
			castleScrollView.ScrollReachedLeftLimit += OnScrollReachedLeftLimit;

			if (castleDataValues.Count < 7)
				castleScrollView.Touch += OnCustomCastlesTouch;
			else
				layout.Touch += OnCustomCastlesTouch;
		}

		private void UnbindHandlers()
		{
			castleScrollView.LayoutChange -= OnScrollViewLayoutChange;
			castleScrollView.ScrollChanged -= OnScrollChanged;
			castleScrollView.ScrollReachedLeftLimit -= OnScrollReachedLeftLimit;

			if (castleDataValues.Count < 7)
				castleScrollView.Touch -= OnCustomCastlesTouch;
			else
				layout.Touch -= OnCustomCastlesTouch;
		}

		/// <summary>
		/// On the first batch the view jumps to the right end. After the full re-render it shifts
		/// by the added width, e.g. old width 1400 and new width 2400 give ScrollX 1000, which
		/// keeps the same months in view.
		/// </summary>
		private void OnScrollViewLayoutChange(object sender, View.LayoutChangeEventArgs e)
		{
			if (firstDataBatch)
			{
				castleScrollView.FullScroll(FocusSearchDirection.Right); //scroll to the end
			}
			else
			{
				castleScrollView.ScrollX = customCastles.Width - previousContentWidth;
			}
		}

		private void OnScrollChanged(object sender, EventArgs e)
		{
		}

		private void OnScrollReachedLeftLimit(object sender, EventArgs e)
		{
			Toolkit.Log("Max Left");

			// With 14 months or fewer, every bar is already rendered, so there is nothing to add.
			if (castleDataValues.Count <= 14)
				return;

			if (firstDataBatch)
			{
				UnbindHandlers();

				previousContentWidth = customCastles.Width;

				rowView = inflater.Inflate(Resource.Layout.ActivityMonth, null);

				// The new chart and the header both start again at steps.
				castleLabelTopType = 1;
				UpdateInfoType();

				GenerateScrollView();

				GenerateCastles(castleScrollView, layout, inflater, rowView, separatorOffset, castleDataValues.Count, false);

				firstDataBatch = false;

				BindHandlers();
			}
		}

		private void OnCustomCastlesTouch(object sender, View.TouchEventArgs e)
		{
			// Up advances the top label type; Move does nothing here. Every event, whatever its
			// action, is still passed to the gesture detector.
			switch (e.Event.Action)
			{
				case MotionEventActions.Up:
					castleLabelTopType++;
					if (castleLabelTopType > 3)
						castleLabelTopType = 1;
					UpdateInfoType();
					customCastles.UpdateTopLabelType(castleLabelTopType);
					break;
				case MotionEventActions.Move:
					break;
			}
			gestureDetector.Value.OnTouchEvent(e.Event);
		}

		/// <summary>
		/// A value outside 1–3 leaves the header text unchanged.
		/// </summary>
		private void UpdateInfoType()
		{
			switch (castleLabelTopType)
			{
				case 1:
					labelInformationType.Text = Resources.GetString(Resource.String.steps);
					break;
				case 2:
					labelInformationType.Text = Resources.GetString(Resource.String.distance);
					break;
				case 3:
					labelInformationType.Text = Resources.GetString(Resource.String.calories);
					break;
			}
		}

		/// <summary>
		/// On the first call this hides the container and sets up the banner. On later calls it
		/// only makes the container visible again and fades it in over 500 ms.
		/// </summary>
		void InitAdBanner()
		{
			Toolkit.Log("");

			AdContainer = FindViewById<LinearLayout>(Resource.Id.AdContainer);

			if (adCreated)
			{
				AdContainer.Visibility = ViewStates.Visible;
				AdContainer.Animate().Alpha(1f).SetDuration(500); ;
			}
			else
			{
				BannerAdLayout = FindViewById<RelativeLayout>(Resource.Id.BannerAdLayout);
				AdContainer.Visibility = ViewStates.Invisible;
				AdContainer.Alpha = 0f;

				// While ads are paused this returns before adCreated is set, so a later ResumeAds
				// call runs the full setup.
				if (AppState.Get.PauseAds) return;

				bannerView = FindViewById<AdView>(Resource.Id.bannerAdView);
				ImageView bannerCustomAd = FindViewById<ImageView>(Resource.Id.bannerCustormAd);

				AdRequest adRequestBanner = new AdRequest.Builder()
				.Build();
				bannerView.LoadAd(adRequestBanner);
				// The listener fades the container in when an ad loads and hides it when loading
				// fails.
				bannerView.AdListener = new AdListener(this);

				CustomAd customAd = new CustomAd(this);
				customAd.Initialize(ref bannerCustomAd);

				PlaceholderAd placeHolder = FindViewById<PlaceholderAd>(Resource.Id.placeHolderAd);
				// Both the placeholder and the custom ad open the purchase dialog.
				placeHolder.Click += (a, b) => 
				{
					Transactions transactions = new Transactions();
					transactions.ShowPurchaseDialog(this);
				};
				bannerCustomAd.Click += (a, b) => 
				{
					Transactions transactions = new Transactions();
					transactions.ShowPurchaseDialog(this);
				};

				adCreated = true;
			}
		}

		/// <summary>
		/// Routes its view changes through RunOnUiThread, so they run on the UI thread whichever
		/// thread raises the callback.
		/// </summary>
		private class AdListener : Android.Gms.Ads.AdListener
		{
			private ActivityMonths main;

			public AdListener(ActivityMonths innerMain) : base()
			{
				this.main = innerMain;
			}

			public override void OnAdLoaded()
			{
				Toolkit.Log("ActivityMonths.AdListener");
				base.OnAdLoaded();
				main.RunOnUiThread(() =>
				{
					main.AdContainer.Visibility = ViewStates.Visible;
					main.AdContainer.Animate().Alpha(1f).SetDuration(500); ;
				});
			}

			public override void OnAdFailedToLoad(int errorCode)
			{
				Toolkit.Log("ActivityMonths.AdListener");
				main.RunOnUiThread(() =>
				{
					main.AdContainer.Visibility = ViewStates.Invisible;
					main.AdContainer.Alpha = 0f;
				});
			}
		}
	}
}
