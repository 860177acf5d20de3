// Stand-in for Mono.Android: Android.Animation (Animator, ValueAnimator, ObjectAnimator, AnimatorSet, PropertyValuesHolder) - members the app calls; Start runs through to the end value.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
    }

    public abstract class Animator : Java.Lang.Object
    {
        protected Animator() { }

        public abstract bool IsRunning { get; }
        public abstract Animator SetDuration(long duration);
        public abstract void SetInterpolator(ITimeInterpolator value);

        public virtual void Start() { }
        public virtual void End() { }
        public virtual void Cancel() { }
    }

    public class ValueAnimator : Animator
    {
        private PropertyValuesHolder[] values;
        private bool running;
        private float animatedFraction;
        private Java.Lang.Object animatedValue;

        public ValueAnimator() { }

        public static ValueAnimator OfFloat(params float[] values)
        {
            ValueAnimator anim = new ValueAnimator();
            anim.SetValues(PropertyValuesHolder.OfFloat("", values));
            return anim;
        }

        public virtual void SetValues(params PropertyValuesHolder[] values) { this.values = values; }

        /// <summary>
        /// Only the sign is checked here. The duration is not kept, whereas Android animates over
        /// it.
        /// </summary>
        public override ValueAnimator SetDuration(long duration)
        {
            if (duration < 0) throw new ArgumentException("Duration is negative: " + duration);
            return this;
        }

        /// <summary>
        /// The interpolator is dropped here. Android uses it to shape the animated fraction.
        /// </summary>
        public override void SetInterpolator(ITimeInterpolator value) { }

        public override bool IsRunning { get { return running; } }

        public Java.Lang.Object AnimatedValue { get { return animatedValue; } }

        public float AnimatedFraction { get { return animatedFraction; } }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        public event EventHandler AnimationEnd;

        // No frames: the animator jumps to its end value, tells its update listeners, then its end listeners.
        public override void Start()
        {
            animatedFraction = 1f;
            if (values != null && values.Length > 0) animatedValue = values[0].EndValue;
            running = true;
            foreach (PropertyValuesHolder holder in values ?? new PropertyValuesHolder[0]) Apply(holder);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            running = false;
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void Apply(PropertyValuesHolder holder) { }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    public sealed class ObjectAnimator : ValueAnimator
    {
        private Java.Lang.Object target;
        private string propertyName;

        public ObjectAnimator() { }

        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values)
        {
            ObjectAnimator anim = new ObjectAnimator();
            anim.target = target;
            anim.propertyName = propertyName;
            anim.SetValues(PropertyValuesHolder.OfFloat(propertyName, values));
            return anim;
        }

        public override ObjectAnimator SetDuration(long duration)
        {
            base.SetDuration(duration);
            return this;
        }

        // The target's property of that name gets the end value; a target without it is left alone (Android logs it).
        internal override void Apply(PropertyValuesHolder holder)
        {
            string name = holder.PropertyName.Length == 0 ? propertyName : holder.PropertyName;
            System.Reflection.PropertyInfo p = target?.GetType().GetProperty(char.ToUpperInvariant(name[0]) + name.Substring(1));
            if (p != null && p.CanWrite && p.PropertyType == typeof(float)) p.SetValue(target, (float)holder.EndValue);
        }
    }

    public sealed class AnimatorSet : Animator
    {
        private readonly List<Animator> childAnimators = new List<Animator>();

        public AnimatorSet() { }

        public void PlayTogether(ICollection<Animator> items)
        {
            if (items != null) childAnimators.AddRange(items);
        }

        /// <summary>
        /// Children keep their own durations in this stub. Android's AnimatorSet passes this
        /// duration on to every child.
        /// </summary>
        public override AnimatorSet SetDuration(long duration)
        {
            if (duration < 0) throw new ArgumentException("Duration is negative");
            return this;
        }

        public override void SetInterpolator(ITimeInterpolator value) { }

        public override bool IsRunning
        {
            get
            {
                foreach (Animator a in childAnimators)
                {
                    if (a.IsRunning) return true;
                }
                return false;
            }
        }

        public override void Start()
        {
            foreach (Animator a in childAnimators.ToArray()) a.Start();
        }

        public override void End()
        {
            foreach (Animator a in childAnimators.ToArray()) a.End();
        }

        public override void Cancel()
        {
            foreach (Animator a in childAnimators.ToArray()) a.Cancel();
        }
    }

    public class PropertyValuesHolder : Java.Lang.Object
    {
        private readonly string propertyName;
        private readonly float[] floatValues;

        private PropertyValuesHolder(string propertyName, float[] values)
        {
            this.propertyName = propertyName;
            floatValues = values;
        }

        public static PropertyValuesHolder OfFloat(string propertyName, params float[] values)
        {
            return new PropertyValuesHolder(propertyName, values);
        }

        internal string PropertyName { get { return propertyName; } }
        internal Java.Lang.Object EndValue { get { return floatValues[floatValues.Length - 1]; } }
    }

    public class StateListAnimator : Java.Lang.Object
    {
    }
}
