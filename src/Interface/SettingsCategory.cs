/*
 * Gives settings pages a category header that works like the stock PreferenceCategory but repaints
 * its title light gray each time its row is bound. All three constructors funnel into init, which
 * only stores the context.
 */
using Android.Content;
using Android.Util;
using Android.Support.V7.Preferences;
using Java.Lang;
using Android.Animation;
using Android.Views;
using Android.Support.V4.View;
using Android.Graphics;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.OS;

namespace ActivityTracker.Interface
{
    [Android.Runtime.Register("ActivityTracker.Interface.SettingsCategory")]
    public class SettingsCategory : PreferenceCategory
    {
        Context categoryContext;

        public SettingsCategory(Context context) : base(context)
        {
            init(context);
        }

        public SettingsCategory(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context);
        }

        public SettingsCategory(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context);
        }

        void init(Context ctx)
        {
            categoryContext = ctx;
        }

        public override void OnBindViewHolder(PreferenceViewHolder holder)
        {
            base.OnBindViewHolder(holder);

            // Looks up the standard Android title view inside the bound row; the cast requires
            // that row to hold a TextView under that id.
            TextView categoryTitle = (TextView)holder.FindViewById(Android.Resource.Id.Title);
            categoryTitle.SetTextColor(Color.LightGray);
        }
    }

}
