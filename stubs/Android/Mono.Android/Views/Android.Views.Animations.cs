// Stand-in for Mono.Android: Android.Views.Animations (IInterpolator, DecelerateInterpolator, AccelerateDecelerateInterpolator) - members the app calls, plain.
using System;
using Android.Animation;

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator
    {
    }

    public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator
    {
        protected BaseInterpolator() { }
        public abstract float GetInterpolation(float input);
    }

    public class DecelerateInterpolator : BaseInterpolator
    {
        public DecelerateInterpolator() { }
        public override float GetInterpolation(float input) { return 1f - (1f - input) * (1f - input); }
    }

    public class AccelerateDecelerateInterpolator : BaseInterpolator
    {
        public AccelerateDecelerateInterpolator() { }
        public override float GetInterpolation(float input) { return (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f; }
    }
}
