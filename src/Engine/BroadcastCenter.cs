/*
 * Turns app-wide broadcast actions into plain C# events. The IntentFilter lists the actions the
 * receiver is registered for, and OnReceive compares the intent's action with each name and raises
 * the matching event. Nothing happens when that event has no subscribers. Every event except
 * UserActivityTypeChanged carries EventArgs.Empty.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace ActivityTracker.Engine
{
	[BroadcastReceiver(Enabled = true)]
	[IntentFilter(new[] { 	"RefreshInterface", "PauseAds", "ResumeAds",
							"DailyNotificationsAlarm", "MidnightNotificationsAlarm", "WeeklyNotificationAlarm",
							"AppMainNotificationSetting", "AppNotificationSetting", "AccelerometerSensitivitySetting",
							"UseAccelerometerSetting", "ActivityTransitioned", "WidgetSetting", "UpdateUserActivityType" })]
	public class BroadcastCenter : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			// Checked outside the else-if chain; because an intent has one action, at most one
			// event fires per broadcast either way.
			if (intent.Action == "RefreshInterface" && RefreshRequestReceived != null)
			{
				RefreshRequestReceived(this, EventArgs.Empty);
			}
			
			// This is the action that Transactions.MakePurchase sends after a successful purchase.
			if (intent.Action == "PauseAds" && PauseAdsReceived != null)
			{
				PauseAdsReceived(this, EventArgs.Empty);
			}
			else if (intent.Action == "ResumeAds" && ResumeAdsReceived != null)
			{
				ResumeAdsReceived(this, EventArgs.Empty);
			}
			else if (intent.Action == "DailyNotificationsAlarm" && DailyNotificationReceived != null)
			{
				DailyNotificationReceived(this, EventArgs.Empty);
			}
			else if (intent.Action == "MidnightNotificationsAlarm" && MidnightNotificationReceived != null)
			{
				MidnightNotificationReceived(this, EventArgs.Empty);
			}
			else if (intent.Action == "WeeklyNotificationAlarm" && WeeklyNotificationReceived != null)
			{
				WeeklyNotificationReceived(this, EventArgs.Empty);
			}
			else if (intent.Action == "AppMainNotificationSetting" && AppMainNotificationSettingChanged != null)
			{
				AppMainNotificationSettingChanged(this, EventArgs.Empty);
			}
			else if (intent.Action == "AppNotificationSetting" && AppNotificationSettingChanged != null)
			{
				AppNotificationSettingChanged(this, EventArgs.Empty);
			}
			else if (intent.Action == "AccelerometerSensitivitySetting" && AccelerometerSensitivityChanged != null)
			{
				AccelerometerSensitivityChanged(this, EventArgs.Empty);
			}
			else if (intent.Action == "UseAccelerometerSetting" && UseAccelerometerSettingChanged != null)
			{
				UseAccelerometerSettingChanged(this, EventArgs.Empty);
			}
			else if (intent.Action == "WidgetSetting" && WidgetSettingsChanged != null)
			{
				WidgetSettingsChanged(this, EventArgs.Empty);
			}
			else if (intent.Action == "UpdateUserActivityType" && UserActivityTypeChanged != null)
			{
				// The activity and confidence extras are read as ints, with 0 when absent as
				// Bundle.GetInt returns, and passed as the two floats of the event args' array;
				// the other arguments are empty or zero.
				var extras = intent.Extras;
				UserActivityTypeChanged(this, new Toolkit.CustomEventArgs("", 0, string.Empty, null, new float[] { extras.GetInt("activity"), extras.GetInt("confidence") }));
			}
		}

		// Handlers run synchronously inside OnReceive.
		public event EventHandler RefreshRequestReceived;
		public event EventHandler PauseAdsReceived;
		public event EventHandler ResumeAdsReceived;
		public event EventHandler DailyNotificationReceived;
		public event EventHandler MidnightNotificationReceived;
		public event EventHandler WeeklyNotificationReceived;
		public event EventHandler AppMainNotificationSettingChanged;
		public event EventHandler AppNotificationSettingChanged;
		public event EventHandler AccelerometerSensitivityChanged;
		public event EventHandler UseAccelerometerSettingChanged;
		public event EventHandler WidgetSettingsChanged;
		public event EventHandler UserActivityTypeChanged;
	}
}
