// Stand-in for Mono.Android: Android.Util (DisplayMetrics, IAttributeSet, TypedValue, ComplexUnitType) - members the app calls, plain.
using System;
using Android.Runtime;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics() { }
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }

    public interface IAttributeSet : IJavaObject
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Sp = 2,
    }

    public class TypedValue : Java.Lang.Object
    {
        public TypedValue() { }
        public int Data { get; set; }
    }
}
