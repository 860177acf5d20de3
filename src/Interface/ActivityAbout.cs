/*
 * Builds the portrait About screen without a title bar. OnCreate inflates the layout, cuts the
 * close icon out of the shared icon sheet and fills each label with its text, colour and font. The
 * version line is read from the package manager at run time. The website and email labels are
 * underlined and act as links: one opens a view intent, the other hands the address to
 * Toolkit.SendEmail.
 */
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
            // Turning off InScaled stops BitmapFactory from rescaling the image for screen
            // density, so the crop offsets below line up with the sheet's own pixels.
            options.InScaled = false;

            Bitmap icons = Toolkit.GetIconsBitmap(this, options);

            // The density is rounded to a whole factor, so 2.625 becomes 3 and unitSize becomes 90
            // px. The icon sheet is read as a grid of unitSize-square cells.
            float figmaToAndroidScale = (float)Math.Round(Resources.DisplayMetrics.Density);
            float unitSize = 30 * figmaToAndroidScale;

            ImageView buttonClose = FindViewById<ImageView>(Resource.Id.ivCloseBtnAboutActivity);

            TextView labelVersion = FindViewById<TextView>(Resource.Id.tvVersion);
            TextView labelAbout = FindViewById<TextView>(Resource.Id.tvAbout);
            TextView labelCopyright = FindViewById<TextView>(Resource.Id.tvBoldCopyright);
            TextView labelAuthor = FindViewById<TextView>(Resource.Id.tvAuthor);
            TextView labelLanguage = FindViewById<TextView>(Resource.Id.tvLanguage);
            TextView labelLanguageValue = FindViewById<TextView>(Resource.Id.tvLanguageValue);

            TextView labelWebsite = FindViewById<TextView>(Resource.Id.tvWebsite);
            TextView labelEmail = FindViewById<TextView>(Resource.Id.tvEmail);

            // Cuts the cell in column 1, row 0. With unitSize 90 this is the square from (90,0) to
            // (180,90).
            buttonClose.SetImageBitmap(Bitmap.CreateBitmap(icons, (int)(1 * unitSize), (int)(0 * unitSize), (int)unitSize, (int)unitSize));

            // Finish closes this activity and returns to the screen that started it.
            buttonClose.Click += delegate
            {
                Finish();
            };

            Context applicationContext = Android.App.Application.Context;


            // Flags 0 request only the basic package info, which is enough for the version name
            // and code.
            PackageInfo pInfo = applicationContext.PackageManager.GetPackageInfo(applicationContext.PackageName, 0);

            // Joins the version name and the version code with a dot, so name "1.2" and code 15
            // show as "ActivityTracker 1.2.15".
            labelVersion.Text = String.Format("ActivityTracker {0}.{1}", pInfo.VersionName, pInfo.VersionCode);
            labelVersion.Typeface = Toolkit.AvenirDemiBoldFont(this);

            labelCopyright.Text = "Copyright © 2015 - 2020 by Northwind Studio";
            labelCopyright.SetTextColor(Color.White);
            labelCopyright.Typeface = Toolkit.AvenirMediumFont(this);

            labelAuthor.Text = Resources.GetString(Resource.String.made_by_text) + " Jane Doe";
            labelAuthor.SetTextColor(Color.White);
            labelAuthor.Typeface = Toolkit.AvenirMediumFont(this);

            labelLanguage.Text = Resources.GetString(Resource.String.language);
            labelLanguage.SetTextColor(Color.White);
            labelLanguage.Typeface = Toolkit.AvenirMediumFont(this);

            labelLanguageValue.Text = "English, Français";
            labelLanguageValue.SetTextColor(Color.White);
            labelLanguageValue.Typeface = Toolkit.AvenirMediumFont(this);

            labelWebsite.Text = "www.fitness-app.example";

            // The underline, with the sky-blue colour below, marks the label as a link.
            labelWebsite.PaintFlags = PaintFlags.UnderlineText;

            labelWebsite.SetTextColor(Color.SkyBlue);
            labelWebsite.Typeface = Toolkit.AvenirMediumFont(this);
            labelWebsite.Click += delegate
            {
                // An ActionView intent with a web URI lets the system pick an app that handles web
                // links.
                Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://fitness-app.example"));
                StartActivity(i);
            };


            labelAbout.Text = Resources.GetString(Resource.String.about);
            labelAbout.SetTextColor(Color.White);
            labelAbout.Typeface = Toolkit.AvenirMediumFont(this);

            labelEmail.Text = "contact@fitness-app.example";


            labelEmail.PaintFlags = PaintFlags.UnderlineText;

            labelEmail.SetTextColor(Color.SkyBlue);
            labelEmail.Typeface = Toolkit.AvenirMediumFont(this);
            labelEmail.Click += delegate
            {
                // The email label does not build its own intent; it passes the address to
                // Toolkit.SendEmail.
                Toolkit.SendEmail(this, "contact@fitness-app.example");
            };
        }
    }
}
