/*
 * Supplies the rows of a side menu list: MenuItem holds an id, a name and an icon, and MenuAdapter
 * maps an array of them to list positions. GetView inflates drawer_list_item only when no recycled
 * view is passed in. It keeps the row's text and icon views in a ViewHolder on the view's Tag, and
 * on every call writes the item's name, font and icon into them.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace ActivityTracker.Interface
{
    /// <summary>
    /// Derives from Java.Lang.Object so it can be returned by GetItem.
    /// </summary>
    public class MenuItem : Java.Lang.Object
    {
        private int id;
        private string itemName;
        private Bitmap itemIcon;

        public int Id { get => id; set => id = value; }
        public string ItemName { get => itemName; set => itemName = value; }
        public Bitmap ItemIcon { get => itemIcon; set => itemIcon = value; }

        public MenuItem(int id, string itemName, Bitmap itemIcon)
        {
            Id = id;
            this.itemName = itemName;
            this.itemIcon = itemIcon;
        }
    }

    /// <summary>
    /// Derives from Java.Lang.Object so it can be stored in a view's Tag.
    /// </summary>
    public class ViewHolder : Java.Lang.Object
    {
        //Your adapter views to re-use
        private TextView text;
        private ImageView icon;

        public TextView TextElement { get => text; set => text = value; }
        public ImageView IconElement { get => icon; set => icon = value; }
    }

    class MenuAdapter : BaseAdapter
    {
        private Context context;
        private MenuItem[] items;

        public MenuAdapter(Context context, MenuItem[] items)
        {
            this.context = context;
            this.items = items;
        }

        public override int Count
        {
            get { return items.Length; }
        }
        /// <summary>
        /// Row ids are simply positions.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        public override Java.Lang.Object GetItem(int position)
        {
            return items[position];
        }
               
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // Get our object for this position
            View view = convertView;

            // Only a fresh row is inflated and given a holder; recycled rows already carry one in
            // Tag.
            if (view == null)
            {
                LayoutInflater vi = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
                view = vi.Inflate(Resource.Layout.drawer_list_item, parent, false);

                TextView text = view.FindViewById<TextView>(Resource.Id.sidemenuItemText);
                ImageView icon = view.FindViewById<ImageView>(Resource.Id.sidemenuItemIcon);

                // Minimum row height of 50 scaled units, for example 100 px at a scaled density of
                // 2.
                float pixValue = 50 * context.Resources.DisplayMetrics.ScaledDensity;     
                view.SetMinimumHeight((int)pixValue);

                view.Tag = new ViewHolder()
                {
                    TextElement = text,
                    IconElement = icon
                };
            }

            //Holding references will improve performance.
            ViewHolder holder = (ViewHolder)view.Tag;

            //Assign values.
            holder.TextElement.Text = items[position].ItemName;
            holder.TextElement.Typeface = Toolkit.AvenirMediumFont(context);
            holder.IconElement.SetImageBitmap(items[position].ItemIcon);

            return view;
        }
    }
}
