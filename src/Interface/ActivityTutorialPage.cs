/*
 * Builds one page of a swipeable tutorial entirely in code, choosing its layout, text and button
 * from the "pageIndex" argument. OnCreate converts the base sizes to pixels once per instance, and
 * OnCreateView then creates the header, image, optional title, scrolling description and optional
 * button before ConfigureViews applies fonts and strings. Pages 0, 1 and 5 carry an action button:
 * page 0 asks for body sensor access, page 1 for notification policy access, and page 5 opens a
 * Google Fit import. The button, the header close icon and CloseTutorial all report back through
 * the OnClose event.
 */
using System;

using Android.OS;
using Android.App;
using Android.Media;
using Android.Util;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Hardware;
using Android.Views;
using Android.Animation;
using Android.Support.V4.Content;
using Android.Support.V4.App;
using Android.Widget;
using Android.Runtime;
using Android.Gms.Common;
using Android.Gms.Common.Apis;

using Java.Lang;

using Console=System.Console;
using FormatException = System.FormatException;
using DateTime = System.DateTime;
using Math = System.Math;
using Object = Java.Lang.Object;
using Process = System.Diagnostics.Process;
using Thread = Java.Lang.Thread;

namespace ActivityTracker.Interface
{
	public class ActivityTutorialPage : Android.Support.V4.App.Fragment
	{
		private RelativeLayout tutorialHeaderLayout;
		private RelativeLayout pageMainLayout;
		private ImageView pageViewGradient;
		private ImageView pageViewShot;
		private TextView pageLabelDesc;
		private TextView pageLabelTitle;
		private ScrollView scrollView;
		private ImageView buttonClose;
		private Button pageButton;
		private Bitmap iconsBitmap;
		private Bitmap imageBitmap;
		private Bitmap gradientBitmap;
		/// <summary>
		/// Rounded scaled density, used as the multiplier for every base size on the page.
		/// </summary>
		private float scale;
		private float dx;
		private float imageHeight;
		private float titleHeight = 30;
		private float descriptionHeight = 150;
		private float buttonHeight = 40;
		private float spacer;
        private int GOOGLEFIT_REQUEST_CODE;

		private Color backgroundColor = Color.Black;
		private Color gradientStartColor = Color.Rgb (64, 64, 64);
		private Color textColor = Color.White;
		private Color buttonBorderColor = Color.DarkGreen;
		private Color buttonBackgroundColor = Color.Black;
		private Color buttonDisabledTextColor = Color.Gray;

		/// <summary>
		/// Lets OnCreate scale the size fields only once, so a second OnCreate on the same instance
		/// does not multiply them again.
		/// </summary>
		private bool initialCreate = true;

        public event OnCloseEventHandler OnClose;

		public delegate void OnCloseEventHandler(object sender, EventArgs e);

		public Bitmap IconsBitmap
		{
			get
			{
				return iconsBitmap;
			}
			set
			{
				iconsBitmap = value;
			}
		}

		public Bitmap ImageBitmap
		{
			get
			{
				return imageBitmap;
			}
			set
			{
				imageBitmap = value;
			}
		}

		public Bitmap GradientBitmap
		{
			get
			{
				return gradientBitmap;
			}
			set
			{
				gradientBitmap = value;
			}
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			if (initialCreate) {
				// ScaledDensity also reflects the user's font scale, and rounding gives a whole
				// factor (2.625 becomes 3).
				scale = (float)Math.Round (Resources.DisplayMetrics.ScaledDensity);

				// The icon sheet is sliced in cells of 30 units of the rounded screen density; at
				// 3 each cell is 90 pixels, and the close icon is the second cell of the top row.
				dx = 30 * (float)Math.Round (Resources.DisplayMetrics.Density); 

				// Turns base sizes into pixels; at scale 3 the button height 40 becomes 120.
				titleHeight *= scale;
				descriptionHeight *= scale;
				buttonHeight *= scale;

				// The page image is a square as wide as the screen, so a 1080-pixel-wide screen
				// gives a 1080 × 1080 image.
				imageHeight = Resources.DisplayMetrics.WidthPixels;

				spacer = (Resources.DisplayMetrics.HeightPixels - titleHeight - imageHeight - descriptionHeight - buttonHeight) / 6;

				initialCreate = false;
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.FragmentActivityTutorial, container, false);
			Bundle arguments = Arguments;
			int pageNumber = arguments.GetInt("pageIndex");

            pageMainLayout = view.FindViewById<RelativeLayout>(Resource.Id.tutorialMainLayout);
			pageMainLayout.SetBackgroundColor (backgroundColor);

			tutorialHeaderLayout = new RelativeLayout (view.Context);
			tutorialHeaderLayout.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			// Each page's view ids use (pageNumber + 1) * 100 plus an offset (header +0, close +1,
			// image +2, title +3, description +4, scroll +10), so page 2 uses 300, 301, 302 and so
			// on, keeping ids distinct between pages.
			tutorialHeaderLayout.Id = (pageNumber + 1) * 100;

            RelativeLayout.LayoutParams paramsButtonClose = new RelativeLayout.LayoutParams((int)(30 * scale), (int)(30 * scale));
            paramsButtonClose.AddRule(LayoutRules.AlignParentRight);
            paramsButtonClose.AddRule(LayoutRules.CenterVertical);
            paramsButtonClose.RightMargin = (int)(10 * scale);
            paramsButtonClose.TopMargin = (int)(10 * scale);

			this.buttonClose = new ImageView (view.Context);
			this.buttonClose.LayoutParameters = paramsButtonClose;
			this.buttonClose.SetImageBitmap (Bitmap.CreateBitmap (iconsBitmap, (int)(1 * dx), (int)(0 * dx), (int)dx, (int)dx));
			this.buttonClose.Id = (pageNumber + 1) * 100 + 1;
			this.buttonClose.Click += delegate {
				OnClose(this, new EventArgs());
			};
			tutorialHeaderLayout.AddView (buttonClose);

			// Creation order matters here: the title is placed below the image, and the page 0
			// description is placed below the title.
			if (pageNumber == 0 || pageNumber == 1 || pageNumber == 5) {
				CreateImageView (view, pageNumber);
				CreateTitleView (view, pageNumber);
				CreateDescriptionView (view, pageNumber);
				CreateButtonView (view, pageNumber);

				pageMainLayout.AddView (pageViewShot);
				pageMainLayout.AddView (tutorialHeaderLayout);

				// The title is created on pages 1 and 5 but added only on page 0; on those pages
				// the description is placed below the image instead.
				if (pageNumber == 0) {
					pageMainLayout.AddView (pageLabelTitle);
				}
				pageMainLayout.AddView (scrollView);
				pageMainLayout.AddView (pageButton);
			} else {
				// The gradient is added first so that it is drawn behind the header, image and
				// description.
				CreateGradientView (view);
				CreateImageView (view, pageNumber);
				CreateDescriptionView (view, pageNumber);

				pageMainLayout.AddView (pageViewGradient);
				pageMainLayout.AddView (tutorialHeaderLayout);
				pageMainLayout.AddView (pageViewShot);
				pageMainLayout.AddView (scrollView);
			}

			// Runs after every view exists, because it assigns fonts and strings to the views just
			// created.
			ConfigureViews (view, pageNumber);

			return view; 
		}

        public override void OnDestroyView()
		{
			base.OnDestroyView ();

			// OnCreateView builds fresh child views every time, so the old ones are dropped when
			// the view is torn down.
			pageMainLayout.RemoveAllViews ();
		}
		
		private void CreateGradientView (View view) {
			RelativeLayout.LayoutParams paramsImage = new RelativeLayout.LayoutParams ((int)imageHeight, (int)imageHeight);

			pageViewGradient = new ImageView (view.Context);
			pageViewGradient.LayoutParameters = paramsImage;
			pageViewGradient.SetImageBitmap (CreateGradient ((int)imageHeight, (int)imageHeight));
		}

		private void CreateImageView (View view, int pageNumber) {
			RelativeLayout.LayoutParams paramsImage = new RelativeLayout.LayoutParams ((int)imageHeight, (int)imageHeight);

			// Only the gradient pages place the image below the header; pages 0, 1 and 5 let the
			// header sit on top of the image, since the header is added after it.
			if (pageNumber != 0 && pageNumber != 1 && pageNumber != 5) {
				paramsImage.AddRule (LayoutRules.Below, tutorialHeaderLayout.Id);
			}

			paramsImage.AddRule (LayoutRules.CenterHorizontal);
			paramsImage.TopMargin = tutorialHeaderLayout.Height;

			this.pageViewShot = new ImageView (view.Context);
			this.pageViewShot.LayoutParameters = paramsImage;
			this.pageViewShot.Id = (pageNumber + 1) * 100 + 2;
			this.pageViewShot.SetImageBitmap (imageBitmap);
		}

		private void CreateTitleView (View view, int pageNumber) {
			// The title is the screen width minus 30 units, for example 1080 - 90 = 990 pixels at
			// scale 3.
			RelativeLayout.LayoutParams paramsTitle = new RelativeLayout.LayoutParams ((int)(Resources.DisplayMetrics.WidthPixels - 30 * scale), ViewGroup.LayoutParams.WrapContent);
			paramsTitle.AddRule (LayoutRules.Below, this.pageViewShot.Id);
			paramsTitle.AddRule (LayoutRules.CenterHorizontal);

			this.pageLabelTitle = new TextView (view.Context);
			this.pageLabelTitle.SetTextColor (textColor);
			this.pageLabelTitle.Gravity = GravityFlags.Center;
			this.pageLabelTitle.TextAlignment = TextAlignment.Center;
			this.pageLabelTitle.LayoutParameters = paramsTitle;
			this.pageLabelTitle.Id = (pageNumber + 1) * 100 + 3;
		}

		private void CreateDescriptionView (View view, int pageNumber) {
			RelativeLayout.LayoutParams paramsDesc = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

			if (pageNumber == 0) {
				paramsDesc.AddRule (LayoutRules.Below, pageLabelTitle.Id);
			} else {
				paramsDesc.AddRule (LayoutRules.Below, pageViewShot.Id);
			}

			paramsDesc.TopMargin = (int)(10 * Resources.DisplayMetrics.ScaledDensity); 

			// A 50-pixel gap, plus the button height on button pages so the scroll area ends above
			// the button (50 + 120 = 170 at scale 3).
			int paramsDescBottomMargin = 50;
			if (pageNumber == 0 || pageNumber == 1 || pageNumber == 5) {
				paramsDescBottomMargin += (int)buttonHeight; 
			}

			paramsDesc.BottomMargin = paramsDescBottomMargin;

			scrollView = new ScrollView (view.Context);
			scrollView.LayoutParameters = paramsDesc;
			scrollView.Id = (pageNumber + 1) * 100 + 10;

			// The text is 30 units narrower than the screen, and its 15-unit left margin leaves
			// the same gap on each side.
			RelativeLayout.LayoutParams paramsDescText = new RelativeLayout.LayoutParams ((int)(Resources.DisplayMetrics.WidthPixels - 30 * scale), ViewGroup.LayoutParams.WrapContent);
			paramsDescText.AddRule (LayoutRules.AlignParentTop);
			paramsDescText.AddRule (LayoutRules.CenterHorizontal);
			paramsDescText.LeftMargin = (int)(15 * scale); 

			this.pageLabelDesc = new TextView(view.Context);
			this.pageLabelDesc.SetTextColor (textColor);
			this.pageLabelDesc.Gravity = GravityFlags.Center;
			this.pageLabelDesc.TextAlignment = TextAlignment.Center;
			this.pageLabelDesc.LayoutParameters = paramsDescText;
			this.pageLabelDesc.Id = (pageNumber + 1) * 100 + 4;

			this.scrollView.AddView (pageLabelDesc); 
		}

		private void CreateButtonView (View view, int pageNumber) {
			// The border is 1.5 units thick, so (int)(1.5 * 3) = 4 pixels at scale 3.
			LayerDrawable buttonBorders = GetBorders (buttonBackgroundColor, buttonBorderColor, (int)(1.5 * scale));

			RelativeLayout.LayoutParams paramsButton = new RelativeLayout.LayoutParams ((int)(240 * scale), (int)buttonHeight);
			paramsButton.AddRule (LayoutRules.AlignParentBottom);
			paramsButton.AddRule (LayoutRules.CenterHorizontal);
			paramsButton.BottomMargin = (int)(20 * scale);

			// Very dense screens get a larger bottom margin and a small top margin.
			if (scale >= 4) {
				paramsButton.TopMargin = (int)(5 * Resources.DisplayMetrics.ScaledDensity);
				paramsButton.BottomMargin = (int)(30 * scale);
			}

			this.pageButton = new Button (view.Context);
			// Clearing the transformation method shows the button text exactly as set, instead of
			// in the theme's capitals.
			this.pageButton.TransformationMethod = null;
			this.pageButton.SetTextColor (textColor);
			this.pageButton.TextSize = 16f;
			this.pageButton.TextAlignment = TextAlignment.Center;
			this.pageButton.LayoutParameters = paramsButton;
			this.pageButton.Background = buttonBorders;

			if (pageNumber == 0) {
				string[] requestedPermissions = { Android.Manifest.Permission.BodySensors };
				// Uses the platform check on Android 6.0 and later and the support-library check
				// below it; both return a value compared with Permission.Granted.
				int permissionCheck = Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M ? (int)Activity.CheckSelfPermission (requestedPermissions [0]) : PermissionChecker.CheckSelfPermission (Activity, requestedPermissions [0]);

				SensorManager manager = (SensorManager)Activity.GetSystemService (Context.SensorService);
				Android.Hardware.Sensor countSensor = manager.GetDefaultSensor (SensorType.StepCounter);

				// When the device has no step counter, or access is already granted, the button
				// shows the granted text and is disabled.
				if (countSensor == null || permissionCheck == (int)Permission.Granted) {
					DisableButton ();
				}

                // The request code BODY_SENSORS here, and NOTIFICATIONS on page 1, must match
                // whatever handles the permission result in the activity.
                this.pageButton.Click += delegate
                {
					// Below Android 6.0 the click does nothing.
					if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M) {
						ActivityCompat.RequestPermissions (Activity, requestedPermissions, ActivitySettings.BODY_SENSORS);
					}
				};
			} else if (pageNumber == 1) {
				string[] requestedPermissions = { Android.Manifest.Permission.AccessNotificationPolicy };
				int permissionCheck = Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M ? (int)Activity.CheckSelfPermission (requestedPermissions [0]) : PermissionChecker.CheckSelfPermission (Activity, requestedPermissions [0]);

				// Does the same as DisableButton, inline.
				if (permissionCheck == (int)Permission.Granted) {
					this.pageButton.SetTextColor (buttonDisabledTextColor);
					this.pageButton.Text = Resources.GetString(Resource.String.tutorial_g_access_granted);
					this.pageButton.Enabled = false;
				}

				this.pageButton.Click += delegate {
					ActivityCompat.RequestPermissions(Activity, requestedPermissions, ActivitySettings.NOTIFICATIONS);
				};
			} else if (pageNumber == 5) {
				// A named handler rather than a lambda, so SetButtonText can later unsubscribe it.
				this.pageButton.Click += ImportGoogleFit;
			}
		}

		/// <summary>
		/// The null checks cover views that may not exist; page 0 uses the title without a check
		/// because it always creates one.
		/// </summary>
		private void ConfigureViews (View view, int pageNumber = 0) {
			Typeface typefaceDemi = Toolkit.AvenirDemiBoldFont (view.Context);
			Typeface typefaceMedium = Toolkit.AvenirMediumFont (view.Context);

			if (pageLabelTitle != null) {
				this.pageLabelTitle.Typeface = typefaceDemi;
				this.pageLabelTitle.TextSize = 23f;
			}
			if (pageLabelDesc != null) {
				this.pageLabelDesc.Typeface = typefaceMedium;
				this.pageLabelDesc.TextSize = 18f;
			}
			if (pageButton != null) {
				this.pageButton.Typeface = typefaceMedium;
			}

			if (pageNumber == 0) {
				pageLabelTitle.Text = this.Resources.GetString(Resource.String.tutorial_phone_bonjour);
				pageLabelDesc.Text = this.Resources.GetString (Resource.String.tutorial_motion_sensor_access_text);
                
				// Keeps the granted text that CreateButtonView may already have set; otherwise the
				// button invites the user to give access.
				if (pageButton != null && this.pageButton.Text != Resources.GetString(Resource.String.tutorial_g_access_granted)) {
					this.pageButton.Text = Resources.GetString (Resource.String.tutorial_give_access);
				}
                
			} else if (pageNumber == 1) {
				pageLabelDesc.Text = Resources.GetString(Resource.String.tutorial_notifications_access_text);

				if (pageButton != null && this.pageButton.Text != Resources.GetString(Resource.String.tutorial_g_access_granted)) {
					this.pageButton.Text = Resources.GetString (Resource.String.tutorial_give_access);
				}
			} else if (pageNumber == 2) {
				pageLabelDesc.Text = Resources.GetString(Resource.String.tutorial_in_progress_text_included);
			} else if (pageNumber == 3) {
				// The two strings are joined with a blank line between them.
				pageLabelDesc.Text = Resources.GetString (Resource.String.tutorial_in_progress_text_stopped) + "\n\n" +
					Resources.GetString (Resource.String.tutorial_in_progress_text_extended);
			} else if (pageNumber == 4) {
				pageLabelDesc.Text = Resources.GetString(Resource.String.tutorial_in_progress_text_added);
			} else if (pageNumber == 5) {
				pageLabelDesc.Text = Resources.GetString(Resource.String.tutorial_progressive_setup);

				if (pageButton != null) {
					this.pageButton.Text = Resources.GetString(Resource.String.tutorial_google_fit_import_button);
				}
			} 
		}

		/// <summary>
		/// Draws a vertical gradient from dark gray at the top to the background color at the
		/// bottom into a new ARGB bitmap of the given size.
		/// </summary>
		private Bitmap CreateGradient (int width, int height) {
			int[] colors = new int[] { (int)gradientStartColor, (int)backgroundColor };

			GradientDrawable gd = new GradientDrawable (GradientDrawable.Orientation.TopBottom, colors);
			gd.SetCornerRadius (0f);

			Bitmap bitmap = Bitmap.CreateBitmap (width, height, Bitmap.Config.Argb8888);

			Canvas canvas = new Canvas (bitmap);

			gd.SetBounds (0, 0, width, height);
			gd.Draw (canvas);

			return bitmap;
		}

		/// <summary>
		/// Stacks two rounded rectangles with 15-pixel corners. LayerDrawable insets each layer by
		/// the padding of the layers before it, so the solid fill sits borderWidth inside the
		/// border fill and leaves a ring of border color. The solid layer's 70 × 15 padding also
		/// pads the button text.
		/// </summary>
		private LayerDrawable GetBorders (Color bgColor, Color borderColor, int borderWidth) {
			float[] outerRadii = new float[8] {
				15,15,15,15,
				15,15,15,15
			};
			float[] innerRadii = new float[8] {
				15,15,15,15,
				15,15,15,15
			};

			//Define RoundRectShape
			RoundRectShape roundRectShape = new RoundRectShape(outerRadii, null, innerRadii);

			//Create Border
			ShapeDrawable border = new ShapeDrawable (roundRectShape);
			ShapeDrawable solid = new ShapeDrawable (new RoundRectShape(outerRadii, null, innerRadii));

			border.Paint.Color = borderColor;
			border.Paint.SetStyle (Android.Graphics.Paint.Style.Fill);
			border.SetPadding (borderWidth, borderWidth, borderWidth, borderWidth);

			solid.Paint.Color = bgColor;
			solid.Paint.SetStyle(Android.Graphics.Paint.Style.Fill);
			solid.Paint.AntiAlias = true;
			solid.SetPadding (70, 15, 70, 15);

			Drawable[] layers = new Drawable[2] {
				border,solid
			};

			return new LayerDrawable (layers);
		}

		/// <summary>
		/// Public so the adapter can update a page after a permission result; it assumes the page's
		/// button has already been created.
		/// </summary>
		public void DisableButton () {
			this.pageButton.SetTextColor (this.buttonDisabledTextColor);
			this.pageButton.Text = this.Resources.GetString (Resource.String.tutorial_g_access_granted);
			this.pageButton.Enabled = false;
		}

		/// <summary>
		/// Asks for confirmation in a CustomAlert; only the continue action starts the GoogleFit
		/// activity for a result.
		/// </summary>
		private void ImportGoogleFit (object sender, EventArgs e)
		{
			string title = Resources.GetString(Resource.String.tutorial_google_fit_import_button);
			string message = Resources.GetString(Resource.String.tutorial_google_fit_import_always_tray_text);

			CustomAlert dlg = new CustomAlert(Context, title, message, CustomAlertTypes.Default);

			dlg.AddAction(Resources.GetString(Resource.String.continue_btn), () => 
			{
                StartActivityForResult(new Intent(Activity, typeof(Engine.GoogleFit)), GOOGLEFIT_REQUEST_CODE);
			});

			dlg.AddAction(Resources.GetString(Resource.String.cancel), () => {});

			dlg.Show();
		}

		/// <summary>
		/// Removes both handlers before adding one, so the button ends up with exactly one of them
		/// however often this is called. Removing a handler that is not subscribed does nothing. A
		/// page whose button was never built is left unchanged.
		/// </summary>
		public void SetButtonText(string text, bool allDataReceived) {
			if (this.pageButton != null) {
				this.pageButton.Click -= ImportGoogleFit;
				this.pageButton.Click -= CloseTutorial;

				this.pageButton.Text = text;

				if (allDataReceived) {
					this.pageButton.Click += CloseTutorial;
				} else {
					this.pageButton.Click += ImportGoogleFit;
				}
			}
		}

		/// <summary>
		/// Raises the same OnClose event as the header close icon.
		/// </summary>
		private void CloseTutorial (object sender, EventArgs e)
		{
			OnClose(this, new EventArgs());
		}
	}
}
