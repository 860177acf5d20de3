/*
 * Shows a modal dialog drawn as a dark, white-rimmed rounded panel 90% of the screen wide, holding
 * a title, a separator, then either a centered message or a weekly steps summary, and an optional
 * stack of buttons. Callers build it, set StepsCount and PercentOfGoal for the weekly kind and
 * call AddAction; then OnCreate sets up the window and content layout. OnStart sizes the window,
 * rebuilds the panel container and calls Initialize, which adds the body for the alert type and
 * then the buttons. Views are placed with RelativeLayout Below rules on fixed numeric ids, so the
 * ids bind the layout together. A button click runs the handler at its index, then dismisses.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.OS;
using Android.Content;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Views.InputMethods;
using Plugin.InAppBilling;
using Plugin.CurrentActivity;


namespace ActivityTracker.Interface
{
	//////////////////////////////////////////
	#region CustomAlerts     

	internal class CustomAlert : Dialog 
	{
		/// <summary>
		/// Kept from the constructor and used next to the Dialog's own Context property when views
		/// are created.
		/// </summary>
		Context context;
		/// <summary>
		/// mainLayout comes from the inflated content layout; container is the rounded panel, built
		/// anew on each OnStart.
		/// </summary>
		RelativeLayout mainLayout, container;
		Color backgroundColor, borderColor;
		TextView titleLabel, messageLabel;
		/// <summary>
		/// buttonTitles and buttonHandlers are parallel lists filled by AddAction, so entry i of
		/// each belongs to the same button.
		/// </summary>
		List<string> buttonTitles;
		/// <summary>
		/// Holds the created buttons so each new button can read the id of the one above it.
		/// </summary>
		List<Button> buttonsList;
		List<Action> buttonHandlers;
		CustomAlertTypes alertType;
		string alertTitle, alertMessage;
		/// <summary>
		/// Set in OnStart; the two counts come from the public properties below.
		/// </summary>
		int fontSize, stepsCount, percentOfGoal;
		/// <summary>
		/// Reset in OnStart; padding, border and buttonHeight start in dp-like units and are
		/// multiplied into pixels there.
		/// </summary>
		float viewWidth, padding, border, buttonHeight;

		/// <summary>
		/// Read only by DrawWeeklyOverview, so these must be set before the dialog starts for the
		/// WeeklyOverview type.
		/// </summary>
		public int StepsCount { get { return stepsCount; } set { stepsCount = value; } }
		public int PercentOfGoal { get { return percentOfGoal; } set { percentOfGoal = value; } }

		/// <summary>
		/// Only stores its inputs; no view exists until OnCreate and OnStart run.
		/// </summary>
		public CustomAlert(Context context, string alertTitle, string alertMessage, CustomAlertTypes alertType = CustomAlertTypes.Default) : base(context) 
		{
			this.context = context;
			this.alertType = alertType;
			this.alertTitle = alertTitle;
			this.alertMessage = alertMessage;

			buttonTitles = new List<string>();
			buttonsList = new List<Button>();
			buttonHandlers = new List<Action>();
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The no-title feature has to be requested before SetContentView, or Android throws.
			RequestWindowFeature((int)WindowFeatures.NoTitle);
			// Touches outside the panel do not close it, so only a button or back press ends the
			// dialog.
			SetCanceledOnTouchOutside(false);
			SetContentView(Resource.Layout.ActivitySummaryAlert);

			// Outline clipping is applied only from Android M onward.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
				Window.SetClipToOutline(true);
		}

		protected override void OnStart()
		{
			base.OnStart();

			backgroundColor = new Color(38, 38, 38, 255);
			borderColor = Color.White;

			fontSize = 16;
			viewWidth = 0;
			padding = 10;
			border = 3;
			buttonHeight = 35;

			var scaledDensity = Context.Resources.DisplayMetrics.ScaledDensity;

			// For a screen 1080 px wide this gives 972 px.
			viewWidth = (float)(Context.Resources.DisplayMetrics.WidthPixels * 0.9f);

			// With a scaled density of 3, padding becomes 30, border 9 and buttonHeight 105 px.
			padding *= scaledDensity;
			border *= scaledDensity;
			buttonHeight *= scaledDensity;

			WindowManagerLayoutParams layoutParams = new WindowManagerLayoutParams();
			// Copying the current attributes keeps every window setting except the width and
			// height changed below.
			layoutParams.CopyFrom(Window.Attributes);

			layoutParams.Width = (int)(viewWidth);
			layoutParams.Height = ViewGroup.LayoutParams.WrapContent;

			Window.Attributes = layoutParams;

			// Showing the dialog again rebuilds its views, so the earlier container goes first.
			if (container != null)
				mainLayout.RemoveView(container);
			container = new RelativeLayout(Context);
			container.LayoutParameters = new RelativeLayout.LayoutParams((int)viewWidth, RelativeLayout.LayoutParams.WrapContent);
			// The rim width uses the same 3 × scaled density as the border field, so the margins
			// that add border clear the rim.
			container.Background = GetBorders(backgroundColor, (int)(3 * scaledDensity));

			// The lookup runs after the removal above, which still uses the layout found on the
			// previous start.
			mainLayout = FindViewById<RelativeLayout>(Resource.Id.main_layout);
			mainLayout.SetBackgroundColor(Color.ParseColor("#CC000000"));
			mainLayout.AddView(container);

			// Runs last because it needs the scaled sizes and the fresh container.
			Initialize();
		}

		/// <summary>
		/// Ids used: title 1, separator 2, body 3, lower separator 4, buttons 5 and up; the weekly
		/// body uses 31–35 and 331–332 inside its own layout.
		/// </summary>
		void Initialize()
		{
			RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, RelativeLayout.LayoutParams.WrapContent);
			// The top margin of padding plus border keeps the title clear of the rim.
			layoutParams.TopMargin = (int)(padding + border);
			layoutParams.AddRule(LayoutRules.AlignParentTop);
			layoutParams.AddRule(LayoutRules.CenterHorizontal);

			titleLabel = new TextView(Context);
			titleLabel.LayoutParameters = layoutParams;
			titleLabel.Text = alertTitle;
			titleLabel.Typeface = Toolkit.AvenirDemiBoldFont(Context);
			titleLabel.SetTextSize(ComplexUnitType.Sp, fontSize + 6);
			titleLabel.SetTextColor(Color.White);
			titleLabel.Gravity = GravityFlags.Center;
			titleLabel.Id = 1;
			container.AddView(titleLabel);

			// The separator is one scaled-density pixel tall, a thin line at any density.
			layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, (int)Context.Resources.DisplayMetrics.ScaledDensity);
			layoutParams.TopMargin = (int)padding;
			layoutParams.AddRule(LayoutRules.CenterHorizontal);
			layoutParams.AddRule(LayoutRules.Below, titleLabel.Id);

			View separator = new View(Context);
			separator.LayoutParameters = layoutParams;
			separator.SetBackgroundColor(Color.Black);
			separator.Id = 2;
			container.AddView(separator);

			// Replaced by the body view for Default and WeeklyOverview, and the lower separator is
			// placed below its id.
			View topView = new View(context);

			if (alertType == CustomAlertTypes.Default)
			{
				// Example: 972 − 60 − 18 − 60 = 834 px, the panel's inner width less extra side
				// padding.
				float width = (viewWidth - (padding * 2) - (border * 2)) - (padding * 2);

				layoutParams = new RelativeLayout.LayoutParams((int)width, RelativeLayout.LayoutParams.WrapContent);
				layoutParams.TopMargin = (int)(padding * 2);

				// Without buttons the bottom margin keeps the message off the panel's lower edge.
				if (buttonTitles.Count == 0)
					layoutParams.BottomMargin = (int)(padding * 2);

				layoutParams.AddRule(LayoutRules.CenterHorizontal);
				layoutParams.AddRule(LayoutRules.Below, separator.Id);

				messageLabel = new TextView(Context);
				messageLabel.LayoutParameters = layoutParams;
				messageLabel.Text = alertMessage;
				messageLabel.Typeface = Toolkit.AvenirMediumFont(Context);
				messageLabel.SetTextSize(ComplexUnitType.Sp, fontSize);
				messageLabel.SetTextColor(Color.White);
				messageLabel.Gravity = GravityFlags.Center;
				messageLabel.Id = 3;

				topView = messageLabel;

				container.AddView(topView);
			}
			else if (alertType == CustomAlertTypes.WeeklyOverview)
			{
				topView = DrawWeeklyOverview(separator);
				container.AddView(topView);
			}


			// The lower separator appears only when there are buttons, anchored to id 3, which
			// both body kinds use.
			if (buttonTitles.Count > 0)
			{
				layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent, (int)Context.Resources.DisplayMetrics.ScaledDensity);
				layoutParams.TopMargin = (int)(padding * 2);
				layoutParams.AddRule(LayoutRules.Below, topView.Id);

				separator = new View(Context);
				separator.LayoutParameters = layoutParams;
				separator.SetBackgroundColor(Color.Black);
				separator.Id = 4;
				container.AddView(separator);				
			}

			// Buttons chain downward: the first sits below id 4 and takes id 5, the next sits
			// below 5 and takes 6, and so on.
			for (int i = 0; i < buttonTitles.Count; i++)
			{
				int topId = 4;
				// A per-iteration copy, so each click delegate keeps its own index rather than the
				// final loop value.
				int buttonIndex = i;

				if (i > 0)
				{
					topId = buttonsList[i-1].Id;
				}

				// Example width: 972 − 90 = 882 px.
				layoutParams = new RelativeLayout.LayoutParams((int)(viewWidth - (padding * 3)), (int)buttonHeight);
				layoutParams.TopMargin = (int)padding;
				layoutParams.LeftMargin = (int)padding;
				layoutParams.RightMargin = (int)padding;
				layoutParams.AddRule(LayoutRules.CenterHorizontal);
				layoutParams.AddRule(LayoutRules.Below, topId);

				// Only the last button gets a bottom margin, spacing the stack from the panel
				// edge.
				if (i == buttonTitles.Count - 1)
					layoutParams.BottomMargin = (int)padding;

				Button button = new Button(Context);
				button.LayoutParameters = layoutParams;
				// Clearing the transformation shows the title in the case given instead of the
				// button's default all caps.
				button.TransformationMethod = null;
				button.StateListAnimator = null;
				button.SetPadding(0, 2, 0, 2);
				button.Text = buttonTitles[i];
				button.Typeface = Toolkit.AvenirMediumFont(Context);
				button.SetTextSize(ComplexUnitType.Sp, fontSize + 2);
				button.SetTextColor(Color.White);
				button.SetBackgroundColor(Color.DarkGray);
				button.Id = topId + 1;
				// The handler runs before Dismiss, at the index fixed when the button was built.
				button.Click += delegate { buttonHandlers[buttonIndex](); Dismiss(); };

				buttonsList.Add(button);
				container.AddView(button);
			}
		}            

		/// <summary>
		/// Builds a layout with id 3 below the given view: a result icon, the formatted step count,
		/// a gray goal row, the percentage line and a goal message.
		/// </summary>
		View DrawWeeklyOverview(View topView)
		{
			Toolkit.Log("");

			// Example: 972 − 60 − 18 = 894 px, wider than the Default message.
			float width = (viewWidth - (padding * 2) - (border * 2));

			RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams((int)width, RelativeLayout.LayoutParams.WrapContent);
			layoutParams.AddRule(LayoutRules.Below, topView.Id);
			layoutParams.TopMargin = (int)(padding * 2);

			if (buttonTitles.Count == 0)
				layoutParams.BottomMargin = (int)(padding * 2);

			RelativeLayout view = new RelativeLayout(context);
			view.LayoutParameters = layoutParams;
			view.Id = 3;

			BitmapFactory.Options finishedIconsOptions = new BitmapFactory.Options();
			finishedIconsOptions.InScaled = false;
			Bitmap finishedIcons = Toolkit.GetOverviewIconsBitmap(context, finishedIconsOptions);
			// The screen density is rounded so icon crops land on whole cells of the sheet. The
			// bitmap was decoded with InScaled off, so it keeps its raw pixel size. Text heights
			// follow the rounded scaled density.
			float scaledDensity = (float)Math.Round(context.Resources.DisplayMetrics.ScaledDensity);
			float bitmapSize = 60;
			// Example: density 2.625 rounds to 3, so each icon cell is 180 px.
			float dimension = bitmapSize * (float)Math.Round(context.Resources.DisplayMetrics.Density);
			// Goal met selects the first cell of the sheet, otherwise the second; with 180 px
			// cells the crop starts at x 0 or 180.
			float startPoint = (PercentOfGoal >= 100) ? 0 : 1;
			// The crop needs a sheet at least two cells wide and one tall, or CreateBitmap throws.
			Bitmap finishedBitmap = Bitmap.CreateBitmap(finishedIcons, (int)(startPoint * dimension), 0, (int)dimension, (int)dimension);

			layoutParams = new RelativeLayout.LayoutParams((int)dimension, (int)dimension);
			layoutParams.AddRule(LayoutRules.CenterHorizontal);

			ImageView finishedImage = new ImageView(Context);
			finishedImage.LayoutParameters = layoutParams;
			finishedImage.SetImageBitmap(finishedBitmap);
			finishedImage.SetColorFilter(Color.White);
			finishedImage.Id = 31;
			view.AddView(finishedImage);

			string stepsString = Toolkit.FormatNumberByRegion(context, StepsCount, 1);
			// The row height is 40 times the rounded scaled density, e.g. 120 px at 3.
			layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, (int)(40 * scaledDensity));
			layoutParams.AddRule(LayoutRules.CenterHorizontal);
			layoutParams.AddRule(LayoutRules.Below, finishedImage.Id);
			layoutParams.TopMargin = (int)(padding + border);

			TextView stepsText = new TextView(context);
			stepsText.LayoutParameters = layoutParams;
			stepsText.Text = stepsString;
			stepsText.Typeface = Toolkit.AvenirDemiBoldFont(Context);
			stepsText.SetTextSize(ComplexUnitType.Sp, fontSize + 24);
			stepsText.SetTextColor(Color.White);
			stepsText.Gravity = GravityFlags.Center;
			stepsText.Id = 32;
			stepsText.Measure(0, 0);
			view.AddView(stepsText);

			// bitmapSize is reused for the smaller goal icon.
			bitmapSize = 35;
			string toString = context.Resources.GetString(Resource.String.to);
			layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
			layoutParams.AddRule(LayoutRules.CenterHorizontal);
			layoutParams.AddRule(LayoutRules.Below, stepsText.Id);
			layoutParams.TopMargin = (int)(padding / 2);

			RelativeLayout goalView = new RelativeLayout(context);
			goalView.LayoutParameters = layoutParams;
			goalView.Id = 33;

			Bitmap secondaryIcons = Toolkit.GetIconsMainBitmap(context, finishedIconsOptions, false);
			// Example: 35 × 3 = 105 px, cropped from the sheet's top-left corner.
			dimension = bitmapSize * (int)(Math.Round(context.Resources.DisplayMetrics.Density));
			Bitmap goalBitmap = Bitmap.CreateBitmap(secondaryIcons, 0, 0, (int)dimension, (int)dimension);

			layoutParams = new RelativeLayout.LayoutParams((int)dimension, (int)dimension);
			layoutParams.AddRule(LayoutRules.AlignLeft);

			ImageView goalImage = new ImageView(Context);
			goalImage.LayoutParameters = layoutParams;
			goalImage.SetImageBitmap(goalBitmap);
			goalImage.SetColorFilter(Color.Gray);
			goalImage.Id = 331;

			layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
			// The label sits right of the icon and is centered vertically in the goal row.
			layoutParams.AddRule(LayoutRules.RightOf, goalImage.Id);
			layoutParams.AddRule(LayoutRules.CenterVertical);
			layoutParams.LeftMargin = (int)(padding / 2);

			TextView goalLabel = new TextView(context);
			goalLabel.LayoutParameters = layoutParams;
			goalLabel.Text = toString.ToUpper();
			goalLabel.Typeface = Toolkit.AvenirDemiBoldFont(Context);
			goalLabel.SetTextSize(ComplexUnitType.Sp, fontSize + 8);
			goalLabel.SetTextColor(Color.Gray);
			goalLabel.Gravity = GravityFlags.Center;
			goalLabel.Id = 332;

			goalView.AddView(goalImage);
			goalView.AddView(goalLabel);

			view.AddView(goalView);


			/// PERCENTAGE OF GOAL

			layoutParams = new RelativeLayout.LayoutParams((int)width, RelativeLayout.LayoutParams.WrapContent);
			layoutParams.AddRule(LayoutRules.Below, goalView.Id);
			layoutParams.TopMargin = (int)(padding * 2 + border);
			layoutParams.LeftMargin = (int)(padding + border);

			TextView percentageLabel = new TextView(context);
			percentageLabel.LayoutParameters = layoutParams;
			// Example: PercentOfGoal 85 gives "85% " followed by the resource text.
			percentageLabel.Text = string.Format("{0}% {1}", PercentOfGoal, context.Resources.GetString(Resource.String.ofStepGoal));
			percentageLabel.Typeface = Toolkit.AvenirDemiBoldFont(Context);
			percentageLabel.SetTextSize(ComplexUnitType.Sp, fontSize + 4);				
			// Green from 100 up, red below, the same threshold as the icon and message choice.
			percentageLabel.SetTextColor(PercentOfGoal >= 100 ? Color.Green : Color.Red);
			percentageLabel.Gravity = GravityFlags.Center;
			percentageLabel.Id = 34;

			view.AddView(percentageLabel);


			/// PERCENTAGE MESSAGE                

			string highString = context.Resources.GetString(Resource.String.goalMetWeek);
			string lowString = context.Resources.GetString(Resource.String.goalNotMetWeek);
			// toString is reused to hold the chosen goal message.
			toString = (PercentOfGoal >= 100) ? highString : lowString;
			// Example: 894 − 60 = 834 px, matching the Default message width.
			float newWidth = width - (padding * 2);

			layoutParams = new RelativeLayout.LayoutParams((int)newWidth, RelativeLayout.LayoutParams.WrapContent);
			layoutParams.AddRule(LayoutRules.CenterHorizontal);
			layoutParams.AddRule(LayoutRules.Below, percentageLabel.Id);
			layoutParams.TopMargin = (int)(padding + border);

			// messageLabel is reassigned here, so UpdateMessage changes this weekly message too.
			messageLabel = new TextView(context);
			messageLabel.LayoutParameters = layoutParams;
			messageLabel.Text = toString;
			messageLabel.Typeface = Toolkit.AvenirMediumFont(Context);
			messageLabel.SetTextSize(ComplexUnitType.Sp, fontSize);
			messageLabel.SetTextColor(Color.White);
			messageLabel.Gravity = GravityFlags.Center;
			messageLabel.Id = 35;

			view.AddView(messageLabel);

			return view;
		}

		/// <summary>
		/// Buttons are built from these lists in OnStart, so actions must be added before the
		/// dialog starts.
		/// </summary>
		public void AddAction(string title, Action handler)
		{
			buttonTitles.Add(title);
			buttonHandlers.Add(handler);
		}

		/// <summary>
		/// messageLabel is null until Initialize runs, so this works only after the dialog has
		/// started.
		/// </summary>
		public void UpdateMessage(string message)
		{
			messageLabel.Text = message;
		}

		/// <summary>
		/// Stacks a border-colored rounded rectangle under a fill-colored one; the outer layer's
		/// padding insets the inner layer by borderWidth, leaving a rim that wide. Corner radii are
		/// a fixed 30 px, not scaled.
		/// </summary>
		LayerDrawable GetBorders(Color bgColor, int borderWidth)
		{
			float[] outerRadii = new float[] { 30, 30, 30, 30, 30, 30, 30, 30 };
			float[] innerRadii = new float[] { 30, 30, 30, 30, 30, 30, 30, 30 };
			// RoundRectShape takes outer radii, an inner rect and inner radii; with a null rect,
			// the shape is solid and the innerRadii array is not used.
			ShapeDrawable outerSD = new ShapeDrawable(new Android.Graphics.Drawables.Shapes.RoundRectShape(outerRadii, null, innerRadii));
			ShapeDrawable innerSD = new ShapeDrawable(new Android.Graphics.Drawables.Shapes.RoundRectShape(outerRadii, null, innerRadii));

			// borderColor is the field set in OnStart, which runs before this method is called.
			outerSD.Paint.Color = borderColor;
			outerSD.Paint.SetStyle(Paint.Style.FillAndStroke);
			outerSD.Paint.AntiAlias = true;
			outerSD.SetPadding(borderWidth, borderWidth, borderWidth, borderWidth);

			innerSD.Paint.Color = bgColor;
			innerSD.Paint.SetStyle(Paint.Style.Fill);
			innerSD.Paint.AntiAlias = true;
			// The 15 px top and bottom padding becomes part of the drawable's padding, which the
			// container takes on as its own.
			innerSD.SetPadding(borderWidth, 15, borderWidth, 15);

			var drawLayer = new Android.Graphics.Drawables.Drawable[] { outerSD, innerSD };
			return new LayerDrawable(drawLayer);
		}
	}

	#endregion
}
