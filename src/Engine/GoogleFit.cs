using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Globalization;
using System.Timers;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Gms.Common.Apis;
using Android.Gms.Fitness;
using Android.Gms.Fitness.Data;
using Android.Gms.Fitness.Request;
using Android.Gms.Fitness.Result;
using Android.Gms.Common;

using ActivityTracker.Interface;

namespace ActivityTracker.Engine
{
	[Activity (Label = "GoogleFit", Theme = "@style/Theme.Transparent")]
	internal class GoogleFit : Android.App.Activity, IResultCallback {

		System.Timers.Timer timer;
		System.DateTime unixEpoch;
		System.DateTime googleFitLaunchDate;
		long batchEndMillis;
		long googleFitLaunchMillis;
		static readonly object padlock = new object ();
		int yearDif;
		int yearDataBatch;
		int stopAfterEmptyBatchCount;
		int emptyBatchCount;
		int apiCallsCount;
		bool processingCanceled;

		bool authInProgress;
		GoogleApiClient googleApiClient;
		const int OAUTH_REQUEST_CODE = 1;
		List<List<ATHour>> responseList;
		int dataRequestCount;
		int dataRequestDaysInterval;
		int totalApiCalls;
		bool allDataReceived;
		Stopwatch watch;
		ProgressBar progressBar;
		LinearLayout alertDialogContainer;
		AlertDialog alertDialog;
		CancellationTokenSource cancelationTokenSource;
		bool tokenWasCancelled;

		protected override void OnCreate (Bundle savedInstanceState) {
			base.OnCreate (savedInstanceState);
			SetContentView (Resource.Layout.Transparent_Background_Container);
			unixEpoch = new System.DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			googleFitLaunchDate = new System.DateTime (2014, 9, 28, 0, 0, 0, DateTimeKind.Utc);
			googleFitLaunchMillis = (long)(googleFitLaunchDate - unixEpoch).TotalMilliseconds;
			dataRequestDaysInterval = 14;
			apiCallsCount = 0;
			processingCanceled = false;
			stopAfterEmptyBatchCount = 6;

			TimeSpan diffDate = DateTime.Now - googleFitLaunchDate;
			// Whole years since launch. A span of 5 years 5 months lands in year 6 of the
			// calendar, so yearDif is 5; ReadSteps adds a batch for the 5 months left.
			yearDif = (new DateTime(1, 1, 1) + diffDate).Year - 1;
			yearDataBatch = 0;
			if (savedInstanceState != null && savedInstanceState.ContainsKey ("authInProgress")) {
				authInProgress = savedInstanceState.GetBoolean ("authInProgress");
			}

			dataRequestCount = 0;
			BuildApiClient ();
			Connect ();
		}

		protected override void OnDestroy () {
			timer?.Stop ();
			googleApiClient.Disconnect ();
			base.OnDestroy ();
		}

		public void Connect() {
			//Show a progress dialog while waiting for first API response
			progressBar = new ProgressBar (this, null, Android.Resource.Attribute.ProgressBarStyleHorizontal);
			progressBar.LayoutParameters = new LinearLayout.LayoutParams (
				ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.WrapContent);
			progressBar.Indeterminate = true;
			alertDialogContainer = new LinearLayout (this);
			alertDialogContainer.AddView (progressBar);
			AlertDialog.Builder alert = new AlertDialog.Builder (this);
			alert.SetTitle (Resources.GetString (Resource.String.WaitingResponse));
			alert.SetMessage (Resources.GetString (Resource.String.ImportingData));
			alert.SetView (alertDialogContainer);
			alertDialog = alert.Create ();
			alertDialog.SetCanceledOnTouchOutside (false);
			// The dialog can only be closed by code, never by the user.
			alertDialog.SetCancelable (false);
			alertDialog.Show ();

			dataRequestCount = 0;
			responseList = new List<List<ATHour>> ();
			responseList.Clear ();
			try {
				googleApiClient.Connect ();
			} catch (Exception ex) {
				Toolkit.Log(string.Format ("GoogleFit.Connect. Exception raised: {0}", ex));
				var activityIntent = new Intent ();
				activityIntent.PutExtra ("notAvailable", true);
				SetResult (Result.Ok, activityIntent);
				Finish ();
			}
		}

		void OnTapCancel(object sender, DialogClickEventArgs e) {
			//handle the event for when the cancel button is pressed
			if (cancelationTokenSource != null) {
				cancelationTokenSource.Cancel ();
				tokenWasCancelled = true;
				FinalizeImport (false);
			}
		}

		protected override void OnActivityResult (int requestCode, Result resultCode, Intent data) {
			if (requestCode == OAUTH_REQUEST_CODE) {
				authInProgress = false;
				if (resultCode == Result.Ok) {
					// After consent, reconnecting triggers the connected callback, which starts
					// ReadSteps.
					if (!googleApiClient.IsConnecting && !googleApiClient.IsConnected) {
						googleApiClient.Connect ();
						return;
					}
				} else {
					Toolkit.Log("resultCode");
					alertDialog.Dismiss ();
					CustomAlert cAlert = new CustomAlert (this, Resources.GetString (Resource.String.AppName), Resources.GetString (Resource.String.GoogleFit_PermissionsDenied), CustomAlertTypes.Default);
					cAlert.AddAction (Resources.GetString (Resource.String.Ok), new Action (delegate () {
						var activityIntent = new Intent ();
						activityIntent.PutExtra ("importSuccess", false);
						SetResult (Result.Ok, activityIntent);
						Finish();
					}));
					cAlert.Show ();
				}
			}
		}

		protected override void OnSaveInstanceState (Bundle bundle) {
			bundle.PutBoolean ("authInProgress", authInProgress);
			base.OnSaveInstanceState (bundle);
		}

		void BuildApiClient() {
			googleApiClient = new GoogleApiClient.Builder (this)
				.AddApi (FitnessClass.HISTORY_API)
				.AddScope (FitnessClass.ScopeActivityRead)
				.AddConnectionCallbacks (
					async (Bundle connectionHint) => {
						Toolkit.Log ("Connected to the Google API client");
						ReadSteps ();
					},
					(int cause) => {
						Toolkit.Log ("Connection suspended");
					}
				)
				.AddOnConnectionFailedListener (
					(ConnectionResult result) => {
						Toolkit.Log ("Failed to connect to the Google API client");

						// Without a resolution, Play Services shows its own error dialog, and the
						// waiting dialog is closed.
						if (!result.HasResolution) {
							GoogleApiAvailability.Instance.GetErrorDialog(this, result.ErrorCode, 0).Show();
							alertDialog.Dismiss ();
							return;
						}
						// The flag is restored from the bundle, so recreating the activity during
						// sign-in does not start a second resolution.
						if (!authInProgress) {
							try {
								Toolkit.Log ("Attempting to resolve failed connection");
								authInProgress = true;
								result.StartResolutionForResult (this, OAUTH_REQUEST_CODE);
							} catch (IntentSender.SendIntentException ex) {
								Toolkit.Log (string.Format("Exception while starting resolution activity: {0}", ex));
								alertDialog.Dismiss ();
								CustomAlert cAlert = new CustomAlert (this, Resources.GetString (Resource.String.AppName), Resources.GetString (Resource.String.GoogleFit_ConnectionFailed), CustomAlertTypes.Default);
								cAlert.SetCanceledOnTouchOutside (false);
								cAlert.SetCancelable (false);
								cAlert.AddAction (Resources.GetString (Resource.String.Ok), new Action (delegate () {
									var activityIntent = new Intent ();
									activityIntent.PutExtra ("importSuccess", false);
									SetResult (Result.Ok, activityIntent);
									Finish();
								}));
								cAlert.Show ();
							}
						}
					}
				)
				.Build();
		}

		void ReadSteps() {
			// Batch n ends n years before the next whole local hour and starts n+1 years before it,
			// e.g. batch 2 runs from three years ago to two years ago. Ending on a whole local hour
			// makes each hourly bucket one local clock hour; the times are epoch milliseconds.
			System.DateTime nextHour = new System.DateTime (System.DateTime.Now.AddHours (1).Ticks / TimeSpan.TicksPerHour * TimeSpan.TicksPerHour, DateTimeKind.Local);
			batchEndMillis = (long)(nextHour.AddYears (-1 * yearDataBatch).ToUniversalTime () - unixEpoch).TotalMilliseconds;
			long startTimeMillis = (long)(nextHour.AddYears (-1 * (yearDataBatch + 1)).ToUniversalTime () - unixEpoch).TotalMilliseconds;
			emptyBatchCount = 0;

			if (startTimeMillis < googleFitLaunchMillis) {
				startTimeMillis = googleFitLaunchMillis;
			}
			// A remainder this short is folded into the current batch instead of leaving it for
			// another year batch.
			if ((startTimeMillis - googleFitLaunchMillis) < 7889220000L) {
				//Less than 3 months of history, so we start at the beginning
				startTimeMillis = googleFitLaunchMillis;
			} else if (yearDataBatch + 1 == yearDif) {
				// A longer remainder after the last whole year gets a batch of its own.
				yearDif++;
			}

			// Computed in int before widening, so this stays in range only up to 24 days. 14 days
			// gives 1,209,600,000 ms.
			long dataRequestInterval = (dataRequestDaysInterval * 24 * 60 * 60 * 1000);
			long startTime = batchEndMillis - dataRequestInterval;
			long endTime = batchEndMillis;

			// A full year is 365 / 14 ≈ 26.07 windows, so this batch issues 27 calls.
			int batchApiCalls = (int)Math.Ceiling ((double)(batchEndMillis-startTimeMillis) / (double)dataRequestInterval);
			if (yearDataBatch == 0) {
				// Set only on the first batch and covers the whole span back to launch, for the log.
				totalApiCalls = (int)Math.Ceiling ((double)(batchEndMillis-googleFitLaunchMillis) / (double)dataRequestInterval);
			}

			Toolkit.Log (string.Format ("YearDif:{0}, YearBatch:{1}, batchApiCalls:{2}", yearDif, yearDataBatch, totalApiCalls));
			DataSource dataSource = new DataSource.Builder ()
				.SetDataType (DataType.TypeStepCountDelta)
				.SetType (DataSource.TypeDerived)
				.SetStreamName ("estimated_steps")
				.SetAppPackageName ("com.google.android.gms")
				.Build ();

			watch = System.Diagnostics.Stopwatch.StartNew ();
			timer = new System.Timers.Timer ();
			timer.Elapsed += new ElapsedEventHandler (TimerEventHandler);
			timer.Interval = 5000;
			timer.Enabled = false;
			//Create a token to pass when we need to cancel the task
			cancelationTokenSource = new System.Threading.CancellationTokenSource ();
			// Cancellation only stops tasks that have not started yet. Requests already sent still
			// call OnResult.
			cancelationTokenSource.CancelAfter (TimeSpan.FromMilliseconds (5000));
			tokenWasCancelled = false;
			for (int i = 0; i < batchApiCalls; i++) {
				var readRequest = new DataReadRequest.Builder ()
					.Aggregate (dataSource, DataType.AggregateStepCountDelta)
					.Aggregate (DataType.TypeActivitySegment, DataType.AggregateActivitySummary)
					.BucketByTime (1, Java.Util.Concurrent.TimeUnit.Hours)
					.SetTimeRange (startTime, endTime, Java.Util.Concurrent.TimeUnit.Milliseconds)
					.EnableServerQueries()
					.Build ();
					
				dataRequestCount++;
				// Windows walk backwards and stay contiguous. Ending one ms before the previous
				// start keeps the boundary millisecond out of both windows.
				endTime = startTime - 1;
				// The oldest window is clamped to the batch start (the launch date on the last
				// batch), so no request reaches into the next batch's year or before launch.
				if (startTime > startTimeMillis && (startTime - dataRequestInterval) < startTimeMillis) {
					startTime = startTimeMillis;
				} else {
					startTime -= dataRequestInterval;
				}
				// readRequest is declared inside the loop, so each closure captures its own
				// request.
				Action action = () => {
					 FitnessClass.HistoryApi.ReadData (googleApiClient, readRequest).SetResultCallback (this);
				};

				Task task = Task.Factory.StartNew(action, cancelationTokenSource.Token);
				apiCallsCount++;
			}
		}

		public void OnResult(Java.Lang.Object result)
		{
			Task task = Task.Factory.StartNew(() =>
				{
					// The static padlock serializes updates to responseList and the counters,
					// since callbacks finish on pool threads.
					lock(padlock)
					{
						bool emptyBatch = true;
						IList<Bucket> buckets = ((DataReadResult)result).Buckets;
						List<ATHour> dataList = new List<ATHour> ();
						for (int i = 0; i < buckets.Count; i++) {
							long dataStartTime = 0;
							int steps = 0;
							long activeTimeMillis = 0;
							ExtractStepValue (buckets [i], ref dataStartTime, ref steps, ref activeTimeMillis);
							if (steps > 0) {
								emptyBatch = false;

								DateTimeFormatInfo culture = DateTimeFormatInfo.CurrentInfo;
								Calendar cal = culture.Calendar;
								// The offset is already added, so this kindless DateTime holds
								// local wall-clock time, and its Hour and Day are local.
								DateTime dtDataStart_Local = new DateTime (1970, 1, 1).AddMilliseconds (dataStartTime);
								ATHour hour = new ATHour (steps,
									0,
									(float)(activeTimeMillis) / 1000f / 60f,
									dtDataStart_Local.Hour,
									dtDataStart_Local.Day,
									(int)dtDataStart_Local.DayOfWeek,
									cal.GetWeekOfYear(dtDataStart_Local, culture.CalendarWeekRule, culture.FirstDayOfWeek),
									dtDataStart_Local.Month,
									dtDataStart_Local.Year);

								// Inserting at 0 reverses bucket order within a window.
								// FinalizeImport re-sorts everything anyway.
								dataList.Insert (0, hour);
							}
						}
						responseList.Add (dataList);
						Toolkit.Log(string.Format(responseList.Count + " / " + totalApiCalls));
						// Restarting the timer means 5 s without a response ends the current year
						// batch. The timer stays off until the first response arrives.
						timer.Stop ();
						timer.Start ();

						if (emptyBatch) {
							emptyBatchCount++;
						}
						// emptyBatchCount is reset in ReadSteps, so this fires once per year
						// batch, at the sixth empty window. processingCanceled then prevents any
						// further year batches.
						if (emptyBatchCount == stopAfterEmptyBatchCount) {
							cancelationTokenSource.Cancel ();
							//Mark that the request was manually interrupted, this way we can avoid overwriting data with incomplete queries
							processingCanceled = true;
							RunOnUiThread(() =>
							{
								alertDialog.SetMessage(Resources.GetString (Resource.String.ImportingBatch));
							});
							allDataReceived = true;
							// apiCallsCount accumulates over all batches, so this finalizes only
							// once every issued call has answered.
							if (responseList.Count >= apiCallsCount) {
								timer.Stop ();
								FinalizeImport (true);
							}
						}
						//Get results till there is no more left to request OR till there was no data for some ammount of time requested
						// apiCallsCount counts the calls of every batch so far, so on the last
						// batch this finalizes once each of them has answered, unless the empty
						// window above already has.
						else if (responseList.Count == apiCallsCount && yearDataBatch + 1 >= yearDif) {
							timer.Stop ();
							allDataReceived = true;
							FinalizeImport (true);
						}
					}
				});
		}

		void TimerEventHandler(object source, ElapsedEventArgs e) {
			// The timer runs on a pool thread, so it takes the same padlock as OnResult.
			lock(padlock)
			{
				timer.Stop ();
				timer.Enabled = false;
				FinalizeImport (true);
			}
		}

		void ExtractStepValue(Bucket bucket, ref long startTime, ref int steps, ref long activeTimeMillis) {
			// Offset of local time from UTC at the bucket's start, in ms, added to that start. For
			// UTC+2 it is 7,200,001 ms.
			long timeOffset = (long)TimeZoneInfo.Local.GetUtcOffset (unixEpoch.AddMilliseconds (bucket.GetStartTime (Java.Util.Concurrent.TimeUnit.Milliseconds))).TotalMilliseconds + 1;
			bool validEngineDataSet = false;
			int fitSteps = 0;

			startTime = bucket.GetStartTime (Java.Util.Concurrent.TimeUnit.Milliseconds) + timeOffset;
			foreach (var dataSet in bucket.DataSets) {
				foreach ( var dp in dataSet.DataPoints ) {
					var type = dp.DataType.Fields.FirstOrDefault (item => item.Name == "activity");
					var fit_steps = dp.DataType.Fields.FirstOrDefault (item => item.Name == "steps");
					var fit_duration = dp.DataType.Fields.FirstOrDefault (item => item.Name == "duration");
					bool forceDurationForAll = false;
					if (type != null) {
						validEngineDataSet = false;
						forceDurationForAll = false;
						// The listed activity values mark a segment whose duration counts as
						// active time. Any other value clears the flag, so its duration is
						// ignored.
						if (dp.GetValue (type).AsInt () == 3 ||
							dp.GetValue (type).AsInt () == 7 ||
							dp.GetValue (type).AsInt () == 8 ||
							dp.GetValue (type).AsInt () == 56 ||
							dp.GetValue (type).AsInt () == 57 ||
							dp.GetValue (type).AsInt () == 58 ||
							dp.GetValue (type).AsInt () == 88 ||
							dp.GetValue (type).AsInt () == 93 ||
							dp.GetValue (type).AsInt () == 94 ||
							dp.GetValue (type).AsInt () == 95) {

							validEngineDataSet = true;
							// For value 3, the recorded duration is replaced by steps × 1000 ms,
							// e.g. 120 steps give 120,000 ms, which is 2 minutes.
							if (dp.GetValue (type).AsInt () == 3) {
								forceDurationForAll = true;
							}
						}
					}
					if (fit_steps != null) {
						fitSteps = dp.GetValue (fit_steps).AsInt ();
						steps = steps + fitSteps;
					}
					// fitSteps is declared outside the loops, so it holds the last step count seen
					// in this bucket. A segment's duration counts only if a step point came before
					// it, which depends on the step aggregate being requested first.
					if (fit_duration != null && validEngineDataSet && fitSteps > 0) {
						int defaultStepPace = 1000;//1 step/s

						int stepTimeFromDuration = dp.GetValue (fit_duration).AsInt ();
						if (forceDurationForAll) {
							//Assume that each step had the base duration, so small time values don't turn into entire minutes
							stepTimeFromDuration = fitSteps * defaultStepPace;
						}
							
						activeTimeMillis = activeTimeMillis + stepTimeFromDuration;
					}
				}
			}
		}

		/// <summary>
		/// Reached from the timer or OnResult. Each call advances to the next year and, unless
		/// canceled or past yearDif, starts reading that year instead of finishing.
		/// </summary>
		public void FinalizeImport(bool saveData) {
			yearDataBatch++;

			//If, for some reason, we reached the last piece of data to query, but didnt have the right number of responses to fully stop release the tokensource, do it now...
			if (!tokenWasCancelled) {
				cancelationTokenSource.Cancel ();
				tokenWasCancelled = true;
			}

			//If we have more data to get
			if (yearDataBatch < yearDif && processingCanceled == false) {
				ReadSteps ();
				return;
			}
				
			watch.Stop ();
			Toolkit.Log (string.Format ("{0} queries in {1} ms", responseList.Count, watch.ElapsedMilliseconds.ToString ()));
			//This allows us to safeguard that any subsequent logic that needs to count these query-arrays will give the right amount of batches!
			responseList.RemoveAll(i => i.Count ==0) ;
			googleApiClient.Disconnect ();
			// Without saving, HoursArray and the data file are left untouched.
			if (!saveData) {
				var activityIntent = new Intent ();
				activityIntent.PutExtra ("importSuccess", false);
				SetResult (Result.Ok, activityIntent);
				Finish ();
			} else {
				List<ATHour> finalMerge = new List<ATHour> ();
				foreach (List<ATHour> hourList in responseList) {
					foreach (ATHour hour in hourList) {
						finalMerge.Add (hour);
					}
				}
				var orderedIntervals = finalMerge
					.OrderByDescending (x => x.year)
					.ThenByDescending (x => x.month)
					.ThenByDescending (x => x.day)
					.ThenByDescending (x => x.hour);
					
				// Existing hours are replaced wholesale by the imported ones, newest hour first.
				AppState.Get.HoursArray = new List<ATHour> ();
				foreach (ATHour hour in orderedIntervals) {
					AppState.Get.HoursArray.Add (hour);
				}
				foreach (ATHour hour in AppState.Get.HoursArray) {
					Toolkit.Log (string.Format ("{0}-{1}-{2}-{3}: {4} / {5}", hour.year, hour.month, hour.day, hour.hour, hour.steps, hour.time));
				}
					
				//We're done here, refresh all data
				Engine engine = new Engine (15f);
				// HoursArray must be filled before the internal arrays and today's stats are
				// rebuilt, and those before the file is written.
				engine.PopulateInternalArrays ();
				Toolkit.ComputeTodayStats();

				DataIO dataIO = new DataIO ();
				dataIO.WriteDataToFile(AppState.Get.XMLLock, false);

				alertDialog.Dismiss ();
				var activityIntent = new Intent ();
				activityIntent.PutExtra ("importSuccess", true);
				activityIntent.PutExtra ("allDataReceived", allDataReceived);
				SetResult (Result.Ok, activityIntent);
				Finish ();
			}
		}
	}
}
