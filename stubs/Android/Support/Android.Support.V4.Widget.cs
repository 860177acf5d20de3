// Stand-in for Xamarin.Android.Support.Core.UI: Android.Support.V4.Widget (DrawerLayout) - members the app calls; drawers open and close.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Support.V4.View;
using Android.Views;

namespace Android.Support.V4.Widget
{
    [Register("android/support/v4/widget/DrawerLayout", DoNotGenerateAcw = true)]
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // The first child is the content, the others are drawers: off screen until opened.
        internal bool Open { get; private set; }

        public virtual void OpenDrawer(int gravity) { Open = true; RequestLayout(); }
        public virtual void CloseDrawer(int gravity) { Open = false; RequestLayout(); }
        public virtual void CloseDrawer(int gravity, bool animate) { CloseDrawer(gravity); }

        // A tap on the content beside an open drawer closes it.
        public override bool OnInterceptTouchEvent(MotionEvent ev) { return Open && ChildCount > 1 && ev.GetX() >= GetChildAt(1).Right; }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Open) return false;
            if (e.Action == MotionEventActions.Up) CloseDrawer(GravityCompat.Start);
            return true;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
    }
}
