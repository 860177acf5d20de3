// Stand-in for Plugin.CurrentActivity: Plugin.CurrentActivity (CrossCurrentActivity, ICurrentActivity) - members the app calls, plain.
using System;
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }

        public void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }

    public class CrossCurrentActivity
    {
        private static readonly Lazy<ICurrentActivity> implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static ICurrentActivity Current { get { return implementation.Value; } }
    }
}
