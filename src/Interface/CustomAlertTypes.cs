/*
 * Selects a CustomAlert layout variant; the alerts built in ReviewRequest and Transactions all
 * pass Default.
 */
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using static Android.App.ActionBar;

namespace ActivityTracker.Interface
{
	public enum CustomAlertTypes
	{
		Default,
		WeeklyOverview
	}
}
