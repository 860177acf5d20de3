// Stand-in for Mono.Android: Android.Views.Animations (IInterpolator, DecelerateInterpolator, AccelerateDecelerateInterpolator) - members the app calls, plain.
using Android.Animation;

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator
    {
    }

    public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator
    {
        protected BaseInterpolator() { }
    }

    /// <summary>
    /// The body is empty; Android's version computes a decelerating curve.
    /// </summary>
    public class DecelerateInterpolator : BaseInterpolator
    {
        public DecelerateInterpolator() { }
    }

    public class AccelerateDecelerateInterpolator : BaseInterpolator
    {
        public AccelerateDecelerateInterpolator() { }
    }
}
