// Stand-in for Xamarin.Android.Support.Design: Android.Support.Design.Widget (NavigationView) - members the app calls, plain.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Support.Design.Widget
{
    [Register("android/support/design/widget/NavigationView", DoNotGenerateAcw = true)]
    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
