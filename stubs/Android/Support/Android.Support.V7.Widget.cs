// Stand-in for Xamarin.Android.Support.v7.RecyclerView: Android.Support.V7.Widget (RecyclerView, RecyclerView.ViewHolder) - members the app calls, plain.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V7.Widget
{
    [Register("android/support/v7/widget/RecyclerView", DoNotGenerateAcw = true)]
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context) { }

        /// <summary>
        /// Lays out nothing in this stub, unlike the library's RecyclerView, which places its item
        /// views through its layout manager.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                if (itemView == null) throw new Java.Lang.IllegalArgumentException("No item view given");
                ItemView = itemView;
            }

            public View ItemView { get; }
        }
    }
}
