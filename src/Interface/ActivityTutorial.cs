/*
 * Runs a portrait, paged tutorial in which a swipe adapter supplies the pages to a ViewPager and a
 * custom pagination strip mirrors the selected page. When the adapter raises OnClose, the activity
 * returns Ok to its caller and finishes. A result from a launched activity relabels the last
 * page's button and, after an import, refreshes the interface and shows an alert. A body-sensor
 * permission result disables the first page's button.
 */
using System;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V4.App;
using ActivityTracker.Engine;
using Android.Content.PM;

namespace ActivityTracker.Interface
{
	[Activity(Label = "TutorialActivity", Theme = "@style/MainActivityTheme", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ActivityTutorial : FragmentActivity, ActivityCompat.IOnRequestPermissionsResultCallback, ViewPager.IOnPageChangeListener
	{
		private ViewPager viewPager;
        private TutorialsPagination pagination;

        private TutorialPageSwipeAdapter swipeAdapter;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			SetContentView(Resource.Layout.TutorialsMainLayout);

            // The adapter owns the pages and raises OnClose; its cleanup runs in OnDestroy, before
            // the base call.
            swipeAdapter = new TutorialPageSwipeAdapter(SupportFragmentManager, this);
            swipeAdapter.OnClose += (object sender, EventArgs e) =>
            {
                //Tutorial finished, sign this -1 code
                Intent returnIntent = new Intent();
                SetResult(Result.Ok, returnIntent);
                Finish();
            };

			viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);
			viewPager.Adapter = swipeAdapter;
            viewPager.AddOnPageChangeListener(this);

			pagination = FindViewById<TutorialsPagination>(Resource.Id.pagination);
			// The strip is sized once from the adapter's page count and starts on page 0, to match
			// the pager's first page.
			pagination.Initialize(swipeAdapter.Count, Resources.DisplayMetrics);
            pagination.SetPageIndicator(0);
        }

		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnResumeFragments()
		{
			base.OnResumeFragments();
		}

		protected override void OnDestroy()
		{
			swipeAdapter.OnDestroyCleanup();

			base.OnDestroy();
		}

        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            //Result ok
			if (resultCode == Result.Ok)
			{
				// Both flags default to false when the extra is missing. A result without them
				// therefore shows no alert and passes false to SetButtonText.
				bool importSuccess = data.GetBooleanExtra("importSuccess", false);
				bool allDataReceived = data.GetBooleanExtra("allDataReceived", false);

				swipeAdapter.GetItem(swipeAdapter.Count - 1);
				// Relabels the button on the last page and passes allDataReceived along with the
				// new text.
				swipeAdapter.SetButtonText(swipeAdapter.Count - 1, Resources.GetString(Resource.String.v_tutorial_activity_4), allDataReceived);

				if (importSuccess)
				{
                    // The main screen below shows the imported days.
                    SendBroadcast(new Intent("RefreshInterface"));

                    string alertTitle = Resources.GetString(Resource.String.v_backupImportSuccessfull);
                    string alertMessage = Resources.GetString(Resource.String.v_successAlert);

                    // A partial import swaps in the old-activity-data title and message in place
                    // of the success texts.
                    if (allDataReceived == false)
					{
						alertTitle = Resources.GetString(Resource.String.v_backupImportOldActivityData);
                        alertMessage = Resources.GetString(Resource.String.v_tutorial_activity_1C);
                    }

                    CustomAlert customAlert = new CustomAlert(this, alertTitle, alertMessage, CustomAlertTypes.Default);
                    customAlert.SetCanceledOnTouchOutside(false);
                    customAlert.SetCancelable(false);
                    // The OK action's callback is empty.
                    customAlert.AddAction(Resources.GetString(Resource.String.v_ok), () =>
                    {
                    });
                    customAlert.Show();
                }
			}
		}

        /* ViewPager.IOnPageChangeListener Interface (derived from Java) */

		public void OnPageScrollStateChanged(int state)
		{
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
		}

		/// <summary>
		/// Keeps the strip in step with every page change the pager reports, whether it came from a
		/// swipe or from code.
		/// </summary>
		public void OnPageSelected(int position)
		{
            Toolkit.Log("");
            pagination.SetPageIndicator(position);
		}

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
            // BODY_SENSORS disables the button on the first page whatever the grant results are.
            // NOTIFICATIONS is swallowed, and other codes go to the base class.
            if (requestCode == ActivitySettings.BODY_SENSORS)
            {
                swipeAdapter.GetItem(0);
                swipeAdapter.DisableButton(0);
            }
            else if (requestCode == ActivitySettings.NOTIFICATIONS)
            {

            }
            else base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
