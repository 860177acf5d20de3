using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Activitytracker.Android;

namespace ActivityTracker.Interface
{
	/// <summary>
	/// Placeholder ad.
	/// </summary>
	public class PlaceholderAd : Android.Views.View
	{
		private Context placeholderContext;
		private DisplayMetrics displayMetrics;

		private Color backgroundColor;
		private Color fontColor;

		private Typeface font;

		private string text;
		private Rect textBoundingRect;

		/// <summary>
		/// Initializes a new instance of the
		///  <see cref="ActivityTracker.Interface.PlaceholderAd"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		public PlaceholderAd(Context context) : base(context)
		{
			init(context);
		}

		/// <summary>
		/// Initializes a new instance of the
		///  <see cref="ActivityTracker.Interface.PlaceholderAd"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		public PlaceholderAd(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init(context);
		}

		/// <summary>
		/// Initializes a new instance of the
		///  <see cref="ActivityTracker.Interface.PlaceholderAd"/> class.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="attrs">Attributes.</param>
		/// <param name="defStyle">Def style.</param>
		public PlaceholderAd(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			init(context);
		}

		/// <summary>
		/// Initializer.
		/// </summary>
		/// <param name="ctx">Context</param>
		private void init(Context ctx)
		{
			//Set the context
			this.placeholderContext = ctx;
			this.displayMetrics = this.Resources.DisplayMetrics;

			//Text to display
			text = this.Resources.GetString(Resource.String.banner_advertising);

			//Get the colors for the placeholder, depending on the selected app theme.
			backgroundColor = Color.Black;
			fontColor = Color.Gray;

			//Specify the font style
			font = Toolkit.AvenirMediumFont(placeholderContext);

			//Preset the boundaries where the text will be drawn
			textBoundingRect = new Android.Graphics.Rect();

			//Adapt the placeholder to the skin of the app
			if (AppState.Get.AppTheme == 1)
			{
				backgroundColor = Color.White;
				fontColor = Android.Graphics.Color.Black;
			}
		}

		/// <summary>
		/// Raises the draw event.
		/// </summary>
		/// <param name="canvas">The canvas to draw on.</param>
		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);

			//Fill the background with the selected background color
			canvas.DrawColor(backgroundColor);

			//Update the boundaries in which to draw the text
			canvas.GetClipBounds(textBoundingRect);

			int height = textBoundingRect.Height();
			int width = textBoundingRect.Width();

			//Set up the paint with which to draw
			Paint paint = new Paint();
			paint.SetStyle(Paint.Style.Fill);
			paint.AntiAlias = true;
			paint.Color = fontColor;
			paint.TextSize = 16f * displayMetrics.ScaledDensity;
			paint.SetTypeface(font);
			paint.TextAlign = Paint.Align.Left;

			//Draw the text
			paint.GetTextBounds(text, 0, text.Length, textBoundingRect);

			// Center-align formula: for a width of 400 and text 120 wide with Left 0, x is 140.
			float placeholderX = width / 2f - textBoundingRect.Width() / 2f - textBoundingRect.Left;
			float placeholderY = height / 2f + textBoundingRect.Height() / 2f - textBoundingRect.Bottom;

			canvas.DrawText(text, placeholderX, placeholderY, paint);
		}
	}
}
