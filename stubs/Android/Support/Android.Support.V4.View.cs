// Stand-in for Xamarin.Android.Support.Core.UI / Compat: Android.Support.V4.View (ViewPager, PagerAdapter, GravityCompat) - members the app calls, plain.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
    public sealed class GravityCompat : Java.Lang.Object
    {
        public const int Start = 8388611;

        private GravityCompat() { }
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        protected PagerAdapter() { }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual void StartUpdate(ViewGroup container) { }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            throw new NotSupportedException("Required method instantiateItem was not overridden");
        }
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            throw new NotSupportedException("Required method destroyItem was not overridden");
        }
        public virtual void FinishUpdate(ViewGroup container) { }
    }

    [Register("android/support/v4/view/ViewPager", DoNotGenerateAcw = true)]
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> pageChangeListeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter { get; set; }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            pageChangeListeners.Add(listener);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}
