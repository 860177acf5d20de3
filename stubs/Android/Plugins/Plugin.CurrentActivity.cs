// Stand-in for Plugin.CurrentActivity: Plugin.CurrentActivity (CrossCurrentActivity, ICurrentActivity) - members the app calls, plain.
using System;
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    /// <summary>
    /// Init does nothing here, unlike the plugin's, which starts tracking the app's current
    /// activity.
    /// </summary>
    public interface ICurrentActivity
    {
        void Init(Activity activity, Bundle bundle);
    }

    public class CurrentActivityImplementation : ICurrentActivity
    {
        public void Init(Activity activity, Bundle bundle)
        {
        }
    }

    public class CrossCurrentActivity
    {
        private static readonly Lazy<ICurrentActivity> implementation = new Lazy<ICurrentActivity>(() => new CurrentActivityImplementation(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static ICurrentActivity Current { get { return implementation.Value; } }
    }
}
