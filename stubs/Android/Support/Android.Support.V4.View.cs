// Stand-in for Xamarin.Android.Support.Core.UI / Compat: Android.Support.V4.View (ViewPager, PagerAdapter, GravityCompat) - members the app calls; the pager makes its pages and turns them on a swipe.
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
    }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        protected PagerAdapter() { }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual void StartUpdate(ViewGroup container) { }
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // The real default throws Java's UnsupportedOperationException, not
            // NotSupportedException.
            throw new NotSupportedException("InstantiateItem is not overridden");
        }
        public virtual void FinishUpdate(ViewGroup container) { }
    }

    [Register("android/support/v4/view/ViewPager", DoNotGenerateAcw = true)]
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> pageChangeListeners = new List<IOnPageChangeListener>();
        private readonly SortedDictionary<int, Java.Lang.Object> items = new SortedDictionary<int, Java.Lang.Object>();
        private PagerAdapter adapter;
        private int current;
        private float downX, downY;

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter { get { return adapter; } set { adapter = value; items.Clear(); current = 0; RequestLayout(); } }

        public int CurrentItem { get { return current; } set { SetCurrentItem(value, true); } }

        /// <summary>
        /// smoothScroll is ignored here; the real pager animates the change when it is true.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null) return;
            item = Math.Max(0, Math.Min(adapter.Count - 1, item));
            if (item == current) return;
            current = item;
            RequestLayout();
            foreach (IOnPageChangeListener l in pageChangeListeners.ToArray()) l.OnPageSelected(item);
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener)
        {
            pageChangeListeners.Add(listener);
        }

        // At layout time the current page and its neighbours are made (pages once made are kept).
        internal void Populate()
        {
            if (adapter == null) return;
            adapter.StartUpdate(this);
            for (int pos = Math.Max(0, current - 1); pos <= Math.Min(adapter.Count - 1, current + 1); pos++)
                if (!items.ContainsKey(pos)) items[pos] = adapter.InstantiateItem(this, pos);
            adapter.FinishUpdate(this);
        }

        // The page shown by a child view, or -1.
        internal int PositionOf(Android.Views.View child)
        {
            foreach (KeyValuePair<int, Java.Lang.Object> item in items)
                if (adapter.IsViewFromObject(child, item.Value)) return item.Key;
            return -1;
        }

        // A horizontal drag turns the page when it goes past a quarter of the width.
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down) { downX = ev.GetX(); downY = ev.GetY(); }
            float dx = Math.Abs(ev.GetX() - downX);
            return ev.Action == MotionEventActions.Move && dx > 8 * Resources.DisplayMetrics.Density && dx > Math.Abs(ev.GetY() - downY);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down) downX = e.GetX();
            if (e.Action == MotionEventActions.Up && Math.Abs(e.GetX() - downX) > Width / 4) SetCurrentItem(current + (e.GetX() < downX ? 1 : -1), true);
            return adapter != null;
        }

        /// <summary>
        /// Children are neither measured nor placed here; the real pager lays the pages out side by
        /// side at their scroll offsets.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageSelected(int position);
        }
    }
}
