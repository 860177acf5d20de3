// Stand-in for Xamarin.GooglePlayServices.Ads: Android.Gms.Ads (AdView, AdRequest, AdListener) - members the app calls; a requested ad loads blank.
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Gms.Ads
{
    public sealed class AdRequest : Java.Lang.Object
    {
        private AdRequest() { }

        public sealed class Builder : Java.Lang.Object
        {
            public Builder() { }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public abstract class AdListener : Java.Lang.Object
    {
        public AdListener() { }
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
    }

    public class BaseAdView : ViewGroup
    {
        public BaseAdView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AdListener AdListener { get; set; }

        // A blank ad loads: the listener hears of it from the UI queue, as the SDK answers later on the main thread.
        public void LoadAd(AdRequest adRequest)
        {
            Android.Host.Device.Current.Post(() => AdListener?.OnAdLoaded());
        }
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
    }

    [Android.Runtime.Register("com/google/android/gms/ads/AdView", DoNotGenerateAcw = true)]
    public sealed class AdView : BaseAdView
    {
        public AdView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
