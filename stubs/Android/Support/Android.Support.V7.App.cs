// Stand-in for Xamarin.Android.Support.v7.AppCompat: Android.Support.V7.App (AppCompatActivity) - members the app calls, plain.
using System;
using Android.Support.V4.App;

namespace Android.Support.V7.App
{
    public class AppCompatActivity : FragmentActivity
    {
        public AppCompatActivity() { }
    }
}
