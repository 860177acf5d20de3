using System;
using Android.Graphics;
using Android.Widget;
using Android.App;
using static Android.Graphics.Bitmap;
using static Android.Graphics.BitmapFactory;

namespace ActivityTracker.Interface
{
	/// <summary>
	/// Custom ad.
	/// </summary>
	public class CustomAd
	{
		private Activity owner;

		/// <summary>
		/// Initializes a new instance of the <see cref="ActivityTracker.Interface.CustomAd"/> class.
		/// </summary>
		public CustomAd(Activity owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Initialize the specified bannerAdClose.
		/// </summary>
		/// <param name="bannerAdClose">Banner ad close.</param>
		public void Initialize(ref ImageView bannerAdClose)
		{
			// The icon size uses the rounded screen density, which matches the icon crop in
			// ActivityWeeks. The margin uses the exact scaled density, which keeps the close button
			// about 30 dp from the right edge.
			float scaledDensity = owner.Resources.DisplayMetrics.ScaledDensity;
			float density = (float)Math.Round(owner.Resources.DisplayMetrics.Density);

			int screenWidth = owner.Resources.DisplayMetrics.WidthPixels;

			float iconSize = 30f * density;
			int left = screenWidth - (int)(30 * scaledDensity);

			//Icons
			RelativeLayout.LayoutParams buttonCloseParams = (RelativeLayout.LayoutParams)bannerAdClose.LayoutParameters;
			buttonCloseParams.LeftMargin = left;
			bannerAdClose.LayoutParameters = buttonCloseParams;

			Bitmap resizedIconsBitmap;
			Options options = new Options();
			options.InScaled = false;
			resizedIconsBitmap = Toolkit.GetIconsBitmap(owner, options);

			// Takes the second 30-unit square of the first row of the shared icon sheet, the same
			// crop that ActivityWeeks uses for its close button.
			bannerAdClose.SetImageBitmap(CreateBitmap(resizedIconsBitmap, (int)(iconSize * 1), (int)(iconSize * 0), (int)iconSize, (int)iconSize));
		}
	}
}
