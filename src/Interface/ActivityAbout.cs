using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace ActivityTracker.Interface
{
    [Activity(Label = "AboutActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@android:style/Theme.NoTitleBar" )]
    public class ActivityAbout : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.ui_about_activity);

            BitmapFactory.Options options = new BitmapFactory.Options();
            // Loads the icon sheet at its stored pixel size so the slicing below uses exact pixel
            // offsets.
            options.InScaled = false;

            Bitmap icons = Toolkit.GetIconsBitmap(this, options);

            // Icons are 30 units square at a whole-number scale, e.g. density 2.625 rounds to 3,
            // giving 90 px cells.
            float figmaToAndroidScale = (float)Math.Round(Resources.DisplayMetrics.Density);
            float unitSize = 30 * figmaToAndroidScale;

            ImageView x1 = FindViewById<ImageView>(Resource.Id.ivCloseBtnAboutActivity);

            TextView t0 = FindViewById<TextView>(Resource.Id.tvVersion);
            TextView t1 = FindViewById<TextView>(Resource.Id.tvAbout);
            TextView t2 = FindViewById<TextView>(Resource.Id.tvBoldCopyright);
            TextView t3 = FindViewById<TextView>(Resource.Id.tvAuthor);
            TextView t4 = FindViewById<TextView>(Resource.Id.tvLanguage);
            TextView t5 = FindViewById<TextView>(Resource.Id.tvLanguageValue);

            TextView t6 = FindViewById<TextView>(Resource.Id.tvWebsite);
            TextView t7 = FindViewById<TextView>(Resource.Id.tvEmail);

            // The close icon is the second cell of the top row of the sheet.
            x1.SetImageBitmap(Bitmap.CreateBitmap(icons, (int)(1 * unitSize), (int)(0 * unitSize), (int)unitSize, (int)unitSize));

            x1.Click += delegate
            {
                Finish();
            };

            Context applicationContext = Android.App.Application.Context;


            PackageInfo pInfo = applicationContext.PackageManager.GetPackageInfo(applicationContext.PackageName, 0);

            // Shows the version name followed by the version code, e.g. name 2.1 and code 40 gives
            // "2.1.40".
            t0.Text = String.Format("ActivityTracker {0}.{1}", pInfo.VersionName, pInfo.VersionCode);
            t0.Typeface = Toolkit.AvenirDemiBoldFont(this);

            t2.Text = "Copyright © 2015 - 2020 by Northwind Studio";
            t2.SetTextColor(Color.White);
            t2.Typeface = Toolkit.AvenirMediumFont(this);

            t3.Text = Resources.GetString(Resource.String.made_by_text) + " Jane Doe";
            t3.SetTextColor(Color.White);
            t3.Typeface = Toolkit.AvenirMediumFont(this);

            t4.Text = Resources.GetString(Resource.String.language);
            t4.SetTextColor(Color.White);
            t4.Typeface = Toolkit.AvenirMediumFont(this);

            t5.Text = "English, Français";
            t5.SetTextColor(Color.White);
            t5.Typeface = Toolkit.AvenirMediumFont(this);

            t6.Text = "www.fitness-app.example";

            t6.PaintFlags = PaintFlags.UnderlineText;

            t6.SetTextColor(Color.SkyBlue);
            t6.Typeface = Toolkit.AvenirMediumFont(this);
            t6.Click += delegate
            {
                Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://fitness-app.example"));
                StartActivity(i);
            };


            t1.Text = Resources.GetString(Resource.String.about);
            t1.SetTextColor(Color.White);
            t1.Typeface = Toolkit.AvenirMediumFont(this);

            t7.Text = "contact@fitness-app.example";


            t7.PaintFlags = PaintFlags.UnderlineText;

            t7.SetTextColor(Color.SkyBlue);
            t7.Typeface = Toolkit.AvenirMediumFont(this);
            // Hands the address to the shared helper, which opens the mail client from this
            // activity.
            t7.Click += delegate
            {
                Toolkit.SendEmail(this, "contact@fitness-app.example");
            };
        }
    }
}
