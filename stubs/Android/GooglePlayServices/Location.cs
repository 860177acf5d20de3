// Stand-in for Xamarin.GooglePlayServices.Location: Android.Gms.Location (ActivityRecognitionClient, ActivityRecognitionResult, DetectedActivity) - members the app calls, plain; data kept in real fields.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Android.OS;

namespace Android.Gms.Location
{
    public class DetectedActivity : Java.Lang.Object
    {
        public const int InVehicle = 0;
        public const int OnBicycle = 1;
        public const int OnFoot = 2;
        public const int Still = 3;
        public const int Unknown = 4;
        public const int Tilting = 5;
        public const int Walking = 7;
        public const int Running = 8;

        public DetectedActivity(int activityType, int confidence) { Type = activityType; Confidence = confidence; }

        public int Type { get; }
        public int Confidence { get; }
    }

    public class ActivityRecognitionResult : Java.Lang.Object, IParcelable
    {
        internal const string ExtraActivityResult = "com.google.android.location.internal.EXTRA_ACTIVITY_RESULT";

        public ActivityRecognitionResult(DetectedActivity mostProbableActivity, long time, long elapsedRealtimeMillis)
            : this(new List<DetectedActivity> { mostProbableActivity }, time, elapsedRealtimeMillis) { }

        /// <summary>
        /// The times are checked but not kept, so no time or most probable activity can be read
        /// back, unlike the public result.
        /// </summary>
        public ActivityRecognitionResult(IList<DetectedActivity> probableActivities, long time, long elapsedRealtimeMillis)
        {
            if (probableActivities == null || probableActivities.Count == 0) throw new Java.Lang.IllegalArgumentException("No detected activity given");
            if (time <= 0 || elapsedRealtimeMillis <= 0) throw new Java.Lang.IllegalArgumentException("Times are not positive");
            ProbableActivities = new ReadOnlyCollection<DetectedActivity>(new List<DetectedActivity>(probableActivities));
        }

        public IList<DetectedActivity> ProbableActivities { get; }

        public static bool HasResult(Intent intent)
        {
            return intent != null && intent.HasExtra(ExtraActivityResult);
        }

        public static ActivityRecognitionResult ExtractResult(Intent intent)
        {
            if (!HasResult(intent)) return null;
            return intent.GetParcelableExtra(ExtraActivityResult) as ActivityRecognitionResult;
        }
    }

    public class ActivityRecognitionClient : GoogleApi
    {
        public ActivityRecognitionClient(Context context) : base(context) { }

        // The registration is Play services' (one per device, by PendingIntent), not this client object's.
        public virtual Task RequestActivityUpdates(long detectionIntervalMillis, PendingIntent callbackIntent)
        {
            // The detection interval is ignored and the returned task has already succeeded; the
            // public client takes the interval as a hint and completes its task later.
            Android.Host.Device.Current?.RequestActivityUpdates(callbackIntent);
            var source = new TaskCompletionSource();
            source.SetResult(null);
            return source.Task;
        }

        public virtual Task RemoveActivityUpdates(PendingIntent callbackIntent)
        {
            Android.Host.Device.Current?.RemoveActivityUpdates(callbackIntent);
            var source = new TaskCompletionSource();
            source.SetResult(null);
            return source.Task;
        }
    }
}
