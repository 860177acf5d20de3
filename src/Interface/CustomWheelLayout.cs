/*
 * Builds an activity-summary screen: a square progress wheel on top and, beneath it, icon, value
 * and unit rows for calories, distance, active time and, when a barometer is present, floors.
 * Initialize creates the wheel at once but only registers a global-layout callback for the stats
 * area, because the stats geometry needs the view's measured Width. InitDayStats builds and
 * positions the stats views on that callback, unregisters it and sets interfaceInitialized. From
 * then on, Update and InitDayStats call StartAnimations, which animates each value label from the
 * previously shown count to the new one and stores the new counts as the next starting point.
 */
using System;
using System.Collections.Generic;

using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;

namespace ActivityTracker.Interface
{
	/// <summary>
	/// The Register attribute gives the class a fixed Java name, so Android can create it when it
	/// appears in a layout file.
	/// </summary>
	[Register ("ActivityTracker.Interface.CustomWheelLayout")]
	class CustomWheelLayout : RelativeLayout
	{
		Context                     customWheelLayoutContext;
		bool                        interfaceInitialized;
		/// <summary>
		/// Stays at 1, or is 0.84 when Initialize shrinks the wheel for a wider-than-16:9 screen in
		/// the non-pro version.
		/// </summary>
		float                       wheelDownScaleFactor = 1f;
		RelativeLayout              wheelLayoutContainer;
		public CustomWheel          customWheel;
		RelativeLayout              statsLayoutContainer;
		ImageView                   iconDistance, iconCalories, iconTime, iconFloors;
		TextView                    labelDistanceVal, labelCaloriesVal, labelTimeVal, labelFloorsVal;
		TextView                    labelDistanceUnit, labelCaloriesUnit, labelTimeUnit, labelFloorsUnit;
		/// <summary>
		/// Latest step count and active time; StartAnimations reads them to derive the target
		/// values.
		/// </summary>
		int                         steps;
		float                       timeCount;
		/// <summary>
		/// Values the labels were last animated to; they start at 0 to match the "0" text that
		/// ResetLabels sets, so the first animation counts up from zero.
		/// </summary>
		int                         prevCaloriesCount;
		float                       prevDistanceCount;
		int                         prevActiveTimeCount;
		ViewTreeObserver            viewActivityStatsTreeObserver;
		RelativeLayoutListener      layoutListener;
		Toolkit.HiddenReference<List<Animator>>   animators;
		AnimatorSet                 animatorSet;

		public CustomWheelLayout (Context context) : base (context)
		{
			init (context);
		}

		public CustomWheelLayout (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			init (context);
		}

		public CustomWheelLayout (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			init (context);
		}

		/// <summary>
		/// All three constructors call this, so the context is stored however the view is created.
		/// </summary>
		public void init (Context ctx)
		{
			customWheelLayoutContext = ctx;
		}

		public void Initialize (int steps, float time, int targetDailySteps, View.IOnTouchListener touchListener)
		{
			Toolkit.Log ("CustomWheelLayout");
			this.steps = steps;
			this.timeCount = time;
			// Cleared so Update only forwards to the wheel until InitDayStats has built the
			// labels; before that the label fields are null.
			interfaceInitialized = false;
			wheelDownScaleFactor = 1f;
			if (AppState.Get.ProVersion == false)
			{
				Display display = Context.GetSystemService ("window").JavaCast<IWindowManager> ().DefaultDisplay;
				Point realDisplaySize = new Point ();
				display.GetRealSize (realDisplaySize);
				// Compares height to width of the full physical screen. For example, 1280x800
				// gives 1.6, below 1.78, so the wheel shrinks to 84%. 1920x1080 gives exactly 16/9
				// and keeps factor 1.
				if ((float)realDisplaySize.Y / (float)realDisplaySize.X < (16f / 9f))
					wheelDownScaleFactor = 0.84f;
			}
			LayoutParams lp = new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent);
			lp.BottomMargin = (int)(25 * Resources.DisplayMetrics.ScaledDensity);
			wheelLayoutContainer = new RelativeLayout (customWheelLayoutContext);
			wheelLayoutContainer.LayoutParameters = lp;
			// Gives the container an id derived from this view's own id (Id 5 gives 51);
			// InitDayStats places the stats container Below it through this id.
			wheelLayoutContainer.Id = Id * 10 + 1;
			AddView (wheelLayoutContainer);
			// Square wheel at 68% of screen width times the scale factor, e.g. 1080 px wide: 734
			// px, or 616 px with 0.84.
			int wheelWidth = (int)(Resources.DisplayMetrics.WidthPixels * 0.68f * wheelDownScaleFactor);
			LayoutParams wheelLayoutParameters = new LayoutParams (wheelWidth, wheelWidth);
			wheelLayoutParameters.AddRule (LayoutRules.CenterHorizontal);
			wheelLayoutParameters.AddRule (LayoutRules.CenterVertical);
			customWheel = new CustomWheel (customWheelLayoutContext);
			customWheel.LayoutParameters = wheelLayoutParameters;
			customWheel.SetOnTouchListener (touchListener);
			if (wheelLayoutContainer.IndexOfChild (customWheel) == -1)
				wheelLayoutContainer.AddView (customWheel);
			customWheel.Initialize (steps, targetDailySteps, this);

			statsLayoutContainer = new RelativeLayout (customWheelLayoutContext);
			AddView (statsLayoutContainer);
			layoutListener = new RelativeLayoutListener ();
			viewActivityStatsTreeObserver = statsLayoutContainer.ViewTreeObserver;
			// Stats are built on the global layout callback, because centerX in InitDayStats comes
			// from Width, which is 0 before the first layout pass.
			viewActivityStatsTreeObserver.AddOnGlobalLayoutListener (layoutListener); 
			layoutListener.OnGlobalLayoutTriggered += InitDayStats; // тригер события установлен
		}

		public void Update (int steps, float time, int targetDailySteps, bool animation = true)
		{
			Toolkit.Log ("CustomWheelLayout");
			this.steps = steps;
			this.timeCount = time;
			// The wheel is updated even before initialization; only the label animations wait for
			// InitDayStats.
			customWheel.Update (steps, targetDailySteps);
			if (!interfaceInitialized)
				return;
			StartAnimations ();
		}

		/// <summary>
		/// Positions use two columns meeting at centerX, each with a 60-unit icon slot, a 5-unit
		/// gap and a 70-unit label; a second row starts 60 units down, which equals the value plus
		/// unit label heights.
		/// </summary>
		void InitDayStats (object sender, EventArgs e)
		{
			iconCalories = new ImageView (customWheelLayoutContext);
			iconDistance = new ImageView (customWheelLayoutContext);
			iconTime = new ImageView (customWheelLayoutContext);
			iconFloors = new ImageView (customWheelLayoutContext);
			labelCaloriesVal = new TextView (customWheelLayoutContext);
			labelDistanceVal = new TextView (customWheelLayoutContext);
			labelTimeVal = new TextView (customWheelLayoutContext);
			labelFloorsVal = new TextView (customWheelLayoutContext);
			labelCaloriesUnit = new TextView (customWheelLayoutContext);
			labelDistanceUnit = new TextView (customWheelLayoutContext);
			labelTimeUnit = new TextView (customWheelLayoutContext);
			labelFloorsUnit = new TextView (customWheelLayoutContext);

			LayoutParams layoutParameters = new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent);
			layoutParameters.AddRule (LayoutRules.Below, wheelLayoutContainer.Id);
			statsLayoutContainer.LayoutParameters = layoutParameters;

			float ratio = Resources.DisplayMetrics.ScaledDensity;

			// Width is an int, so the halving truncates before the float conversion (1081 gives
			// 540).
			float centerX = Width / 2;
			float labelWidth = 70 * ratio;
			float labelHeightV = 30 * ratio;
			float labelHeightU = 30 * ratio;
			float iconSide = 35 * ratio;
			float iconDistanceWidth = 60 * ratio;
			float sideMargin = 5 * ratio;
			int labelShift = 0;
			// Kept unscaled here; each use multiplies it by ratio.
			float iconTopMargin = 12.5f;
			// Калории
			layoutParameters = new LayoutParams ((int)iconSide, (int)iconSide);
			// Centres the icon in the slot left of the calories label. With ratio 3 and centerX
			// 540: 540-180-210-15 gives a slot starting at 135, plus (180-105)/2 = 37.5, so the
			// margin is 172.
			layoutParameters.LeftMargin = (int)(centerX - iconDistanceWidth + labelShift - labelWidth - sideMargin + ((iconDistanceWidth + labelShift - iconSide) / 2));
			layoutParameters.TopMargin = (int)(iconTopMargin * ratio);
			iconCalories.LayoutParameters = layoutParameters;
			// Расстояние
			layoutParameters = new LayoutParams ((int)iconSide, (int)iconSide);
			// Same centring inside the slot that begins at centerX, giving 577 in the ratio-3
			// example.
			layoutParameters.LeftMargin = (int)(centerX + ((iconDistanceWidth + labelShift - iconSide) / 2));
			layoutParameters.TopMargin = (int)(iconTopMargin * ratio);
			iconDistance.LayoutParameters = layoutParameters;
			// Калории
			layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightV);
			// The calories label ends exactly at centerX (330 to 540 at ratio 3).
			layoutParameters.LeftMargin = (int)(centerX - labelWidth) + labelShift;
			layoutParameters.TopMargin = 0;
			labelCaloriesVal.LayoutParameters = layoutParameters;
			labelCaloriesVal.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
			// Расстояние
			layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightV);
			// The distance label starts after the right slot and gap, at 735 at ratio 3.
			layoutParameters.LeftMargin = (int)(centerX + sideMargin + iconDistanceWidth);
			layoutParameters.TopMargin = 0;
			labelDistanceVal.LayoutParameters = layoutParameters;
			labelDistanceVal.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
			// Калории
			layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightU);
			layoutParameters.LeftMargin = (int)(centerX - labelWidth) + labelShift;
			// Unit labels sit directly under their value labels.
			layoutParameters.TopMargin = (int)labelHeightV;
			labelCaloriesUnit.LayoutParameters = layoutParameters;
			labelCaloriesUnit.SetAllCaps (true);
			labelCaloriesUnit.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
			// Расстояние
			layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightU);
			layoutParameters.LeftMargin = (int)(centerX + sideMargin + iconDistanceWidth);
			layoutParameters.TopMargin = (int)labelHeightV;
			labelDistanceUnit.LayoutParameters = layoutParameters;
			labelDistanceUnit.SetAllCaps (true);
			labelDistanceUnit.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);

			if (!AppState.Get.IsBarometerAvailable)
			{
				// Время
				layoutParameters = new LayoutParams ((int)iconSide, (int)iconSide);
				layoutParameters.LeftMargin = (int)(centerX - (iconDistanceWidth + labelShift + labelWidth + sideMargin) / 2 + (iconDistanceWidth + labelShift - iconSide) / 2);
				// Row two starts one 60-unit row down, plus the same icon offset as row one.
				layoutParameters.TopMargin = (int)(iconDistanceWidth + iconTopMargin * ratio);
				iconTime.LayoutParameters = layoutParameters;
				layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightV);
				layoutParameters.LeftMargin = (int)(centerX - (iconDistanceWidth + labelShift + labelWidth + sideMargin) / 2 + iconDistanceWidth + labelShift + sideMargin);
				layoutParameters.TopMargin = (int)(labelHeightV + labelHeightU);
				labelTimeVal.LayoutParameters = layoutParameters;
				labelTimeVal.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
				layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightU);
				layoutParameters.LeftMargin = (int)(centerX - (iconDistanceWidth + labelShift + labelWidth + sideMargin) / 2 + iconDistanceWidth + labelShift + sideMargin);
				layoutParameters.TopMargin = (int)(labelHeightV + labelHeightU + labelHeightV);
				labelTimeUnit.LayoutParameters = layoutParameters;
				labelTimeUnit.SetAllCaps (true);
				labelTimeUnit.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
			}
			else
			{
				// Время
				layoutParameters = new LayoutParams ((int)iconSide, (int)iconSide);
				// With floors, time takes the left column and floors the right, exactly under
				// calories and distance, with an extra sideMargin gap between rows.
				layoutParameters.LeftMargin = (int)(centerX - iconDistanceWidth + labelShift - labelWidth - sideMargin + ((iconDistanceWidth + labelShift - iconSide) / 2));
				layoutParameters.TopMargin = (int)(iconDistanceWidth + sideMargin + iconTopMargin * ratio);
				iconTime.LayoutParameters = layoutParameters;
				layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightV);
				layoutParameters.LeftMargin = (int)(centerX - labelWidth) + labelShift;
				layoutParameters.TopMargin = (int)(labelHeightV + labelHeightU + sideMargin);
				labelTimeVal.LayoutParameters = layoutParameters;
				labelTimeVal.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
				layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightU);
				layoutParameters.LeftMargin = (int)(centerX - labelWidth) + labelShift;
				layoutParameters.TopMargin = (int)(labelHeightV + labelHeightU + sideMargin + labelHeightV);
				labelTimeUnit.LayoutParameters = layoutParameters;
				labelTimeUnit.SetAllCaps (true);
				labelTimeUnit.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
				// Высота
				layoutParameters = new LayoutParams ((int)iconSide, (int)iconSide);
				layoutParameters.LeftMargin = (int)(centerX + ((iconDistanceWidth + labelShift - iconSide) / 2));
				layoutParameters.TopMargin = (int)(iconDistanceWidth + sideMargin + iconTopMargin * ratio);
				iconFloors.LayoutParameters = layoutParameters;
				layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightV);
				layoutParameters.LeftMargin = (int)(centerX + iconDistanceWidth + labelShift + sideMargin);
				layoutParameters.TopMargin = (int)(labelHeightV + labelHeightU + sideMargin);
				labelFloorsVal.LayoutParameters = layoutParameters;
				labelFloorsVal.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
				layoutParameters = new LayoutParams ((int)labelWidth, (int)labelHeightU);
				layoutParameters.LeftMargin = (int)(centerX + iconDistanceWidth + labelShift + sideMargin);
				layoutParameters.TopMargin = (int)(labelHeightV + labelHeightU + sideMargin + labelHeightV);
				labelFloorsUnit.LayoutParameters = layoutParameters;
				labelFloorsUnit.SetAllCaps (true);
				labelFloorsUnit.Typeface = Toolkit.AvenirDemiBoldFont (customWheelLayoutContext);
			}

			// Sizes are in sp, so they follow the user's font-scale setting.
			float labelValTextSize = 25;
			float labelUnitTextSize = 16;
			labelDistanceVal.SetTextColor (Color.White);
			labelCaloriesVal.SetTextColor (Color.White);
			labelTimeVal.SetTextColor (Color.White);
			labelFloorsVal.SetTextColor (Color.White);
			labelDistanceVal.SetTextSize (ComplexUnitType.Sp, labelValTextSize);
			labelCaloriesVal.SetTextSize (ComplexUnitType.Sp, labelValTextSize);
			labelTimeVal.SetTextSize (ComplexUnitType.Sp, labelValTextSize);
			labelFloorsVal.SetTextSize (ComplexUnitType.Sp, labelValTextSize);
			labelCaloriesUnit.SetTextColor (Color.Gray);
			labelDistanceUnit.SetTextColor (Color.Gray);
			labelTimeUnit.SetTextColor (Color.Gray);
			labelFloorsUnit.SetTextColor (Color.Gray);
			labelDistanceUnit.SetTextSize (ComplexUnitType.Sp, labelUnitTextSize);
			labelCaloriesUnit.SetTextSize (ComplexUnitType.Sp, labelUnitTextSize);
			labelTimeUnit.SetTextSize (ComplexUnitType.Sp, labelUnitTextSize);
			labelFloorsUnit.SetTextSize (ComplexUnitType.Sp, labelUnitTextSize);
			// Gives every label its starting text and units before the labels are added.
			ResetLabels ();

			statsLayoutContainer.AddView (labelCaloriesUnit);
			statsLayoutContainer.AddView (labelDistanceUnit);
			statsLayoutContainer.AddView (labelTimeUnit);

			statsLayoutContainer.AddView (labelCaloriesVal);
			statsLayoutContainer.AddView (labelDistanceVal);
			statsLayoutContainer.AddView (labelTimeVal);

			BitmapFactory.Options opts = new BitmapFactory.Options ();
			opts.InScaled = false; // чтобы setImageBitmap не масштабировал при setDensity(320);
			// The icon sheet is sliced into square cells of 35 times the rounded density. At
			// density 2.625 the cell is 105 px, so calories, distance, time and floors are cut
			// from x = 105, 210, 315 and 420 on the top row.
			float iconMainRelSize = 35 * (int)Math.Round (Resources.DisplayMetrics.Density);
			Bitmap icons = Toolkit.GetIconsMainBitmap (customWheelLayoutContext, opts, false);
			iconCalories.SetImageBitmap (Bitmap.CreateBitmap (icons, (int)(1 * iconMainRelSize), (int)(0 * iconMainRelSize), (int)iconMainRelSize, (int)iconMainRelSize));
			iconDistance.SetImageBitmap (Bitmap.CreateBitmap (icons, (int)(2 * iconMainRelSize), (int)(0 * iconMainRelSize), (int)iconMainRelSize, (int)iconMainRelSize));
			iconTime.SetImageBitmap (Bitmap.CreateBitmap (icons, (int)(3 * iconMainRelSize), (int)(0 * iconMainRelSize), (int)iconMainRelSize, (int)iconMainRelSize));
			iconFloors.SetImageBitmap (Bitmap.CreateBitmap (icons, (int)(4 * iconMainRelSize), (int)(0 * iconMainRelSize), (int)iconMainRelSize, (int)iconMainRelSize));
			statsLayoutContainer.AddView (iconCalories);
			statsLayoutContainer.AddView (iconDistance);
			statsLayoutContainer.AddView (iconTime);
			// Floors views are attached only with a barometer, matching the layout branch above;
			// otherwise they exist but are never shown.
			if (AppState.Get.IsBarometerAvailable)
			{
				statsLayoutContainer.AddView (iconFloors);
				statsLayoutContainer.AddView (labelFloorsUnit);
				statsLayoutContainer.AddView (labelFloorsVal);
			}

			// Удаляем слушатель
			viewActivityStatsTreeObserver = statsLayoutContainer.ViewTreeObserver;
			// Unregistered so later layout passes don't rebuild and re-add every stats view.
			viewActivityStatsTreeObserver.RemoveOnGlobalLayoutListener (layoutListener);
			interfaceInitialized = true;
			// With zero steps the labels keep the "0" set by ResetLabels and no animation runs.
			if (steps > 0)
				StartAnimations ();
		}

		void StartAnimations ()
		{
			// Re-chosen on every run, so a changed unit setting reaches the label without a
			// rebuild.
			if (AppState.Get.MetricSystem)
				labelDistanceUnit.Text = "KM";
			else
				labelDistanceUnit.Text = Resources.GetString (Resource.String.unitKmMetric);

			// Calories and time are rounded to whole numbers, distance to one decimal; the same
			// rounding sets the values stored as the next starting points.
			int newCaloriesCount = (int)Math.Round (Toolkit.CaloriesFromSteps (steps), 0);
			float newDistanceCount = (float)Math.Round (Toolkit.DistanceFromSteps (steps), 1);
			int newActiveTimeCount = (int)Math.Round (timeCount, 0);

			animators = new Toolkit.HiddenReference<List<Animator>> ();
			animators.Value = new List<Animator> ();
			animators.Value.Add (AnimateTextView (prevCaloriesCount, newCaloriesCount, labelCaloriesVal));
			animators.Value.Add (AnimateTextView (prevDistanceCount, newDistanceCount, labelDistanceVal));
			animators.Value.Add (AnimateTextView (prevActiveTimeCount, newActiveTimeCount, labelTimeVal));
			// A fresh set is built on every call. A set still running from an earlier call is
			// cancelled first, so it stops writing the labels.
			if (animatorSet != null)
				animatorSet.Cancel ();
			animatorSet = new AnimatorSet ();
			animatorSet.PlayTogether (animators.Value);
			animatorSet.Start ();

			// Stored as soon as the animations start, so the next call animates from these
			// targets. For example, 0 to 120 kcal now, then 120 to 150 on the next update, even if
			// the first run was cancelled partway.
			prevCaloriesCount = newCaloriesCount;
			prevDistanceCount = newDistanceCount;
			prevActiveTimeCount = newActiveTimeCount;
		}

		/// <summary>
		/// Floors labels are reset even when they are not attached, so they always hold valid text.
		/// </summary>
		void ResetLabels ()
		{
			labelCaloriesVal.Text = "0";
			labelCaloriesUnit.Text = "KCAL";
			if (AppState.Get.MetricSystem)
			{
				labelDistanceVal.Text = "0";
				labelDistanceUnit.Text = "KM";
			}
			else
			{
				labelDistanceVal.Text = "0";
				labelDistanceUnit.Text = Resources.GetString (Resource.String.unitKmMetric);
			}
			labelTimeVal.Text = "0";
			labelTimeUnit.Text = "MIN";
			labelFloorsVal.Text = "0";
			labelFloorsUnit.Text = Resources.GetString (Resource.String.unitFloor);
		}

		/// <summary>
		/// Builds, but does not start, a 500 ms decelerating count from initialValue to finalValue;
		/// StartAnimations runs all three together in one AnimatorSet.
		/// </summary>
		ValueAnimator AnimateTextView (float initialValue, float finalValue, TextView view)
		{
			ValueAnimator valueAnimator = ValueAnimator.OfFloat (new float[] { initialValue, finalValue });
			valueAnimator.SetDuration (500);
			valueAnimator.SetInterpolator (new DecelerateInterpolator ());
			valueAnimator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
			{
				// The view is matched by reference: distance is shown with one decimal formatted
				// for the region, and every other label shows the rounded whole value.
				if (view == labelDistanceVal)
                {
					view.Text = Toolkit.FormatNumberByRegion (customWheelLayoutContext, (double)e.Animation.AnimatedValue, 1);
                }
				else
					view.Text = ((int)Math.Round ((float)e.Animation.AnimatedValue, 0)).ToString ();
			};
			return valueAnimator;
		}
	}
}
