/*
 * Launcher activity drawn with the splash theme; each time it resumes, it logs and starts
 * ActivityMain.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ActivityTracker;
using ActivityTracker.Interface;
using ActivityTracker.Engine;

namespace ActivityTracker.Interface
{
	/// <summary>
	/// NoHistory removes this activity from the back stack once the user leaves it, so Back from
	/// ActivityMain does not return here.
	/// </summary>
	[Activity(Label = "ActivityTracker", NoHistory = true,
		Theme= "@style/SplashTheme", MainLauncher=true)]
	public class ActivitySplashScreen : Android.Support.V7.App.AppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			try
			{
				base.OnCreate(savedInstanceState);
			}
			catch
			{
			}
		}

		protected override void OnResume()
		{	
			Toolkit.Log("ActivitySplashScreen");

			base.OnResume();

			Toolkit.Log("ActivitySplashScreen. Launching ActivityMain");

			StartActivity(new Intent(this, typeof(ActivityMain)));		
		}
	}
}
