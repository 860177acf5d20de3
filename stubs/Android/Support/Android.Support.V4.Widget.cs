// Stand-in for Xamarin.Android.Support.Core.UI: Android.Support.V4.Widget (DrawerLayout) - members the app calls, plain.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.Widget
{
    [Register("android/support/v4/widget/DrawerLayout", DoNotGenerateAcw = true)]
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public DrawerLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }

        public virtual void OpenDrawer(int gravity) { }
        public virtual void CloseDrawer(int gravity) { }
        public virtual void CloseDrawer(int gravity, bool animate) { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
    }
}
