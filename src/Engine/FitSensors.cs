using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Fitness;
using Android.Gms.Fitness.Data;
using Android.Gms.Fitness.Request;
using Android.Gms.Fitness.Result;
using Android.OS;
using Android.Widget;

namespace ActivityTracker.Engine
{
	/// <summary>
	/// Connects a GoogleApiClient to the Fitness Recording API with activity-read scope, then logs
	/// the existing subscriptions once the client is connected.
	/// </summary>
	class FitSensors : Java.Lang.Object,
	GoogleApiClient.IConnectionCallbacks,
	GoogleApiClient.IOnConnectionFailedListener,
	IOnDataPointListener,
	IResultCallback
	{	
		Activity context;
		const int REQUEST_OAUTH = 1;
		/// <summary>
		/// Guards against starting a second resolution dialog while one is still open; it is
		/// cleared when the REQUEST_OAUTH result comes back.
		/// </summary>
		bool authInProgress;
		GoogleApiClient googleClient;

		public FitSensors(Activity context)
		{	
			this.context = context;
			authInProgress = false;

			googleClient = new GoogleApiClient.Builder(context)
 							   .AddApi(FitnessClass.RECORDING_API)
							   .AddScope(new Scope("https://www.googleapis.com/auth/fitness.activity.read"))
			                   .AddConnectionCallbacks(this)
			                   .AddOnConnectionFailedListener(this)
			                   .Build();
		}

		public void StartListening()
		{
			googleClient.Connect();
		}

		#region RESULT

		/// <summary>
		/// The owning activity has to forward its results here; without that call, authInProgress
		/// stays true and no reconnect follows.
		/// </summary>
		public void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (requestCode == REQUEST_OAUTH)
			{
				authInProgress = false;

				if (resultCode == Result.Ok)
				{
					// Make sure the app is not already connected or attempting to connect
					if (!googleClient.IsConnecting && !googleClient.IsConnected)
					{
						googleClient.Connect();
					}
				}
			}
		}

		#endregion

		#region Connection-related methods

		/// <summary>
		/// ONs the connection failed.
		/// </summary>
		/// <param name="result">Result.</param>
		public void OnConnectionFailed(ConnectionResult result)
		{
			Toolkit.Log("Connection failed. Cause: " + result);

			// Failures that have no resolution are only logged, and no further connection attempt
			// is made.
			if (!result.HasResolution)
			{
				return;
			}

			// The failure has a resolution. Resolve it.
			// Called typically when the app is not yet authorized, and an
			// authorization dialog is displayed to the user.
			if (!authInProgress)
			{
				try
				{
					Toolkit.Log("Attempting to resolve failed connection");

					authInProgress = true;
					result.StartResolutionForResult(context, REQUEST_OAUTH);
				}
				catch (IntentSender.SendIntentException e)
				{
					Toolkit.Log("Exception while starting resolution activity" + e);
					authInProgress = false;
				}
			}
		}

		/// <summary>
		/// ONs the connection suspended.
		/// </summary>
		/// <param name="cause">Cause.</param>
		public void OnConnectionSuspended(int cause)
		{
			Toolkit.Log(string.Format("Suspended, reason: {0}", cause));
		}

		/// <summary>
		/// ONs the connected.
		/// </summary>
		/// <param name="connectionHint">Connection hint.</param>
		public void OnConnected(Bundle connectionHint)
		{	
			FitnessClass.RecordingApi.ListSubscriptions(googleClient)
						.SetResultCallback(this);
		}

		#endregion

		#region IResultCallback implementation

		public void OnResult(Java.Lang.Object result)
		{
			// The cast holds only because this callback is registered solely for
			// ListSubscriptions.
			ListSubscriptionsResult listSubscriptionsResult = (ListSubscriptionsResult)result;

			foreach (Subscription subscription in listSubscriptionsResult.Subscriptions)
			{
				DataType dataType = subscription.DataType;
				Toolkit.Log(dataType.Name.ToString());

				// datatype fields can also be obtained individually if your application doesn't
				// know which data type it is getting ahead of time
				foreach (Field dataTypeField in dataType.Fields)
				{
					Toolkit.Log("RecordingApi: " + dataTypeField.ToString());
				}
			}
		}

		#endregion

		#region OnDataPointListener implementation

		public void OnDataPoint(DataPoint dataPoint)
		{	
			//Displays data for the last registered step when a new one is detected
			foreach (var field in dataPoint.DataType.Fields)
			{
				var value = dataPoint.GetValue(field);

				// Data points may arrive off the UI thread, so each Toast is posted to the UI
				// thread.
				context.RunOnUiThread(() => Toast.MakeText(context, "Field: " + field.Name + " Value: " + value,
				                                           ToastLength.Short).Show());
			}
		}

		#endregion
	}
}
