// Stand-in for Mono.Android: Android.Content.Res (Resources, Resources.Theme, AssetManager, TypedArray, ColorStateList) - members the app calls, plain.
using System;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public virtual DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public virtual string GetString(int id) { return null; }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme : Java.Lang.Object
        {
            public virtual bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) { return false; }
            public virtual TypedArray ObtainStyledAttributes(int resid, int[] attrs) { return new TypedArray(); }
        }
    }

    public class AssetManager : Java.Lang.Object
    {
    }

    public class TypedArray : Java.Lang.Object
    {
        // No theme attributes are defined: each one reads as its default.
        public int GetColor(int index, int defValue) { return defValue; }
        public void Recycle() { }
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { }
    }
}
