/*
 * Decides when to ask the user to rate the app and shows that prompt. Launch and event counts, the
 * version they belong to and the user's answers live in default shared preferences, so they
 * survive restarts; the thresholds and the one-shot ShouldShowRequest flag live only in memory.
 * Ping is the entry point: it resets the counters when the installed version name differs from the
 * stored one, then shows the alert only if nothing blocks it. SignalLaunch and SignalEvent feed
 * the counters between pings.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Preferences;

namespace ActivityTracker.Business
{
	internal class ReviewRequest
	{
		private static ReviewRequest instance = null;
		private static readonly object padlock = new object();
		/// <summary>
		/// Lazily creates the one shared instance under a lock, so concurrent first calls still
		/// build only one. The constructor also sets the static Pref and PrefEdit that every other
		/// member uses.
		/// </summary>
		public static ReviewRequest Get
		{
			get
			{
				lock (padlock)
				{
					if (instance == null)
						instance = new ReviewRequest();
					return instance;
				}
			}
		}

		/// <summary>
		/// Resource strings are read once, when the instance is built; the title and the rate-now
		/// button share the same resource.
		/// </summary>
		private readonly string alertTitle = Application.Context.Resources.GetString(Resource.String.rate_app);
		private readonly string alertMessage = Application.Context.Resources.GetString(Resource.String.rate_this_app_now);
		private readonly string alertRateNow = Application.Context.Resources.GetString(Resource.String.rate_app);
		private readonly string alertRemindLater = Application.Context.Resources.GetString(Resource.String.remind_me_later);
		private readonly string alertNever = Application.Context.Resources.GetString(Resource.String.never_remind_me);
		private string appId = "";
		public string AppId
		{
			get { return appId; }
			set { appId = value; }
		}

		// When to show the rateMe
		private int showAfterLaunches;
		/// <summary>
		/// Compared with &gt;= against the stored launch count; after a version reset that count
		/// starts at 1, so a value of 1 or less is already met.
		/// </summary>
		public int ShowAfterLaunches
		{
			get { return showAfterLaunches; }
			set { showAfterLaunches = value; }
		}

		// When to show the rateMe
		private int showAfterEvents;
		public int ShowAfterEvents
		{
			get { return showAfterEvents; }
			set { showAfterEvents = value; }
		}

		private string lastEventDate = "";
		/// <summary>
		/// Setting the value writes and commits it at once, and the constructor reads it back on
		/// the next start.
		/// </summary>
		public string LastEventDate
		{
			get { return lastEventDate; }
			set
			{
				lastEventDate = value;
				PrefEdit.PutString("LastEventDate", lastEventDate);
				PrefEdit.Commit();
			}
		}
		
		public static ISharedPreferences Pref
		{ get; set; }
		private static ISharedPreferencesEditor PrefEdit
		{ get; set; }
		
		// ---------------------------------
		//  ENGINE
		// ---------------------------------

		public ReviewRequest()
		{
			Toolkit.Log("ReviewRequest");
			Pref = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
			PrefEdit = Pref.Edit();
			lastEventDate = Pref.GetString("LastEventDate", lastEventDate);
		}

		public void Ping(Context context)
		{
			Toolkit.Log("ReviewRequest");
			string shortVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
			var reviewVersion = "";
			reviewVersion = Pref.GetString("ReviewRequest.AppVersion", reviewVersion);
			// An empty stored version becomes "n/a", which differs from a normal version name, so
			// the first Ping after install resets the counters.
			reviewVersion = reviewVersion == "" ? "n/a" : reviewVersion;
			
			Toolkit.Log("shortVersion: " + shortVersion);
			Toolkit.Log("reviewVersion: " + reviewVersion);

			if (reviewVersion != shortVersion)
			{
				ResetAllVariables(context);
			}

			if (ShouldShowNotification())
			{
				Show(context);
			}
		}

		/// <summary>
		/// Kept only in memory and cleared when the prompt is chosen, so each time it is set to
		/// true it allows at most one prompt.
		/// </summary>
		private bool shouldShowRequest;
		public bool ShouldShowRequest
		{
			get { return shouldShowRequest; }
			set { shouldShowRequest = value; }
		}

		/// <summary>
		/// Read, increment and write on the launch counter; the count covers the current version
		/// only, since ResetAllVariables sets it back to 1.
		/// </summary>
		public void SignalLaunch()
		{
			var nrLaunches = 0;
			nrLaunches = Pref.GetInt("ReviewRequest.VersionLaunches", nrLaunches);
			nrLaunches++;
			PrefEdit.PutInt("ReviewRequest.VersionLaunches", nrLaunches);
			PrefEdit.Commit();
		}

		public void SignalEvent()
		{
			var nrEvents = 0;
			nrEvents = Pref.GetInt("ReviewRequest.VersionEvents", nrEvents);
			nrEvents++;
			PrefEdit.PutInt("ReviewRequest.VersionEvents", nrEvents);
			PrefEdit.Commit();
		}
		
		/// <summary>
		/// Launches restart at 1, which counts the launch that triggered the reset, and the answer
		/// flags are cleared, so a user who rated or declined an older version can be asked again.
		/// </summary>
		private void ResetAllVariables(Context context)
		{
			var shortVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
			PrefEdit.PutInt("ReviewRequest.VersionLaunches", 1);
			PrefEdit.PutInt("ReviewRequest.VersionEvents", 0);
			PrefEdit.PutString("ReviewRequest.AppVersion", shortVersion);
			PrefEdit.PutInt("ReviewRequest.RequestCounter", 0);
			PrefEdit.PutBoolean("ReviewRequest.DidRateVersion", false);
			PrefEdit.PutBoolean("ReviewRequest.RemindLater", false);
			PrefEdit.PutBoolean("ReviewRequest.DeclinedToRate", false);
			PrefEdit.Commit();
		}
		
		private bool ShouldShowNotification()
		{
			var nrLaunches = 0;
			var nrEvents = 0;
			var didRateVersion = false;
			var declinedToRate = false;
			
			nrLaunches = Pref.GetInt("ReviewRequest.VersionLaunches", nrLaunches);
			nrEvents = Pref.GetInt("ReviewRequest.VersionEvents", nrEvents);
			didRateVersion = Pref.GetBoolean("ReviewRequest.DidRateVersion", didRateVersion);
			declinedToRate = Pref.GetBoolean("ReviewRequest.DeclinedToRate", declinedToRate);
			
			Toolkit.Log("ReviewRequest.VersionLaunches: " + nrLaunches.ToString());
			Toolkit.Log("ReviewRequest.ShouldShowRequest: " + shouldShowRequest.ToString());
			Toolkit.Log("ReviewRequest.DidRateVersion: " + didRateVersion.ToString());
			Toolkit.Log("ReviewRequest.DeclinedToRate: " + declinedToRate.ToString());

			// A rating or a "never" answer from this version blocks the prompt until the next
			// version reset.
			if (didRateVersion || declinedToRate)
			{
				return false;
			}
			
			// Example: with ShowAfterLaunches 5 and ShowAfterEvents 3, counts of 5 launches and 2
			// events return false; one more SignalEvent makes this true if the flag is set.
			if (nrLaunches >= showAfterLaunches && nrEvents >= showAfterEvents && shouldShowRequest)
			{
				shouldShowRequest = false;
				return true;
			}
			return false;
		}
		
		private void Show(Context context)
		{
			Toolkit.Log("ReviewRequest");
			var alert = new Interface.CustomAlert(context, alertTitle, alertMessage, Interface.CustomAlertTypes.Default);
			alert.AddAction(alertRateNow, () =>
			{
				try
				{
					// If opening the store app's market URI throws, the catch opens the same
					// listing as a web page instead.
					context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + context.PackageName)));
				}
				catch (Exception ex)
				{
					Toolkit.Log(string.Format("ReviewRequest.Show. Exception raised: {0}", ex));
					context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://play.google.com/store/apps/details?id=" + context.PackageName)));
				}
				// Recorded whichever link was used, and it stops further prompts for this version.
				PrefEdit.PutBoolean("ReviewRequest.DidRateVersion", true);
				PrefEdit.Commit();
			});
			alert.AddAction(alertRemindLater, () =>
			{
				PrefEdit.PutBoolean("ReviewRequest.RemindLater", true);
				PrefEdit.Commit();
			});
			alert.AddAction(alertNever, () =>
			{
				PrefEdit.PutBoolean("ReviewRequest.DeclinedToRate", true);
				PrefEdit.Commit();
			});

			var activity = (Activity)context;
			// The alert and its actions are built first but not shown when the activity is
			// finishing; context must be an Activity, or the cast throws.
			if (activity.IsFinishing) return;
			alert.Show();
		}
	}
}
