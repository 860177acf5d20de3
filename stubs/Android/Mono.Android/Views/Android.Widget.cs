// Stand-in for Mono.Android: Android.Widget (TextView, Button, ImageView, LinearLayout, RelativeLayout, FrameLayout, ScrollViews, ListView, BaseAdapter, ProgressBar, SeekBar, NumberPicker, ToggleButton, Switch, RemoteViews, Toast) - members the app calls; state kept in fields; text and image sizes, list rows from the adapter.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Imitates Android.Widget views and layouts that keep their state in fields. Unlike Android's,
    /// every OnLayout here places no children.
    /// </summary>
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum LayoutRules
    {
        LeftOf = 0,
        RightOf = 1,
        Below = 3,
        AlignLeft = 5,
        AlignBottom = 8,
        AlignParentLeft = 9,
        AlignParentTop = 10,
        AlignParentRight = 11,
        AlignParentBottom = 12,
        CenterHorizontal = 14,
        CenterVertical = 15
    }

    public enum ToastLength
    {
        /// <summary>
        /// Only Short exists here. Android also has Long.
        /// </summary>
        Short = 0,
    }

    public class TextView : View
    {
        private string text = "";
        private Typeface typeface;
        private float textSize = 14;
        private ComplexUnitType textSizeUnit = ComplexUnitType.Sp;
        private GravityFlags gravity;
        private ITransformationMethod transformationMethod;
        private PaintFlags paintFlags;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Text { get { return text; } set { text = value ?? ""; RequestLayout(); } }
        public virtual Typeface Typeface { get { return typeface; } set { typeface = value; } }
        public virtual GravityFlags Gravity { get { return gravity; } set { gravity = value; } }
        public ITransformationMethod TransformationMethod { get { return transformationMethod; } set { transformationMethod = value; } }
        public virtual PaintFlags PaintFlags { get { return paintFlags; } set { paintFlags = value; } }

        /// <summary>
        /// The getter gives the size in whatever unit it was set in. Android's gives pixels after
        /// scaling.
        /// </summary>
        public virtual float TextSize
        {
            get { return textSize; }
            set { SetTextSize(ComplexUnitType.Sp, value); }
        }

        public virtual void SetTextSize(ComplexUnitType unit, float size)
        {
            textSizeUnit = unit;
            textSize = size;
        }

        /// <summary>
        /// Empty here, so the colour is dropped. Android redraws the text in it.
        /// </summary>
        public virtual void SetTextColor(Color color) { }

        /// <summary>
        /// Empty here. Android shows the text upper-cased.
        /// </summary>
        public virtual void SetAllCaps(bool allCaps) { }

        // No font metrics: a character is half the text size wide, a line 1.25 times it high.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            DisplayMetrics m = Resources.DisplayMetrics;
            float px = textSizeUnit == ComplexUnitType.Px ? textSize : textSize * (textSizeUnit == ComplexUnitType.Sp ? m.ScaledDensity : m.Density);
            string[] lines = text.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);
            SetMeasuredDimension(ResolveSize((int)(longest * px * 0.5f) + PaddingLeft + PaddingRight, widthMeasureSpec),
                ResolveSize((int)(lines.Length * px * 1.25f) + PaddingTop + PaddingBottom, heightMeasureSpec));
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
    }

    public abstract class CompoundButton : Button
    {
        private bool isChecked;

        protected CompoundButton(Context context) : base(context) { }

        public virtual bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                EventHandler<CheckedChangeEventArgs> handler = CheckedChange;
                if (handler != null) handler(this, new CheckedChangeEventArgs());
            }
        }

        public virtual void Toggle() { Checked = !Checked; }

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// Empty here, unlike Xamarin's, which carries IsChecked.
        /// </summary>
        public class CheckedChangeEventArgs : EventArgs
        {
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context) : base(context) { }

        public string TextOn { get; set; }
        public string TextOff { get; set; }

        public override bool Checked
        {
            get { return base.Checked; }
            set
            {
                base.Checked = value;
                string t = value ? TextOn : TextOff;
                if (t != null) Text = t;
            }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }

        // The track's size, 2 thumbs wide, when no text makes it bigger.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            float density = Resources.DisplayMetrics.Density;
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(ResolveSize(Math.Max(MeasuredWidth, (int)(48 * density)), widthMeasureSpec), ResolveSize(Math.Max(MeasuredHeight, (int)(24 * density)), heightMeasureSpec));
        }

        public virtual ColorStateList TrackTintList { get; set; }
        public virtual ColorStateList ThumbTintList { get; set; }
        public virtual PorterDuff.Mode TrackTintMode { get; set; }
    }

    public class ImageView : View
    {
        private Bitmap imageBitmap;

        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual void SetImageBitmap(Bitmap bm) { imageBitmap = bm; RequestLayout(); }
        internal Bitmap ImageBitmap { get { return imageBitmap; } }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(ResolveSize(imageBitmap == null ? 0 : imageBitmap.Width, widthMeasureSpec), ResolveSize(imageBitmap == null ? 0 : imageBitmap.Height, heightMeasureSpec));
        }

        /// <summary>
        /// Empty here. Android tints the image with the colour.
        /// </summary>
        public void SetColorFilter(Color color) { }
    }

    public class LinearLayout : ViewGroup
    {
        private Orientation orientation = Orientation.Horizontal;

        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public virtual Orientation Orientation { get { return orientation; } set { orientation = value; } }

        /// <summary>
        /// Empty here. Android aligns the children by the gravity.
        /// </summary>
        public virtual void SetGravity(GravityFlags gravity) { }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            ViewGroup.LayoutParams p = base.GenerateLayoutParams(attrs);
            return new LayoutParams(p.Width, p.Height);
        }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            if (orientation == Orientation.Vertical) return new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            /// <summary>
            /// The weight is dropped here. Android keeps it in Weight to share out spare space
            /// among children.
            /// </summary>
            public LayoutParams(int width, int height, float weight) : base(width, height) { }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            ViewGroup.LayoutParams p = base.GenerateLayoutParams(attrs);
            LayoutParams lp = new LayoutParams(p.Width, p.Height);
            // The rules of the layout_* attributes: "true" for the parent, "@id/name" for a sibling.
            foreach (LayoutRules rule in Enum.GetValues(typeof(LayoutRules)))
            {
                string name = rule.ToString(), v = attrs.GetAttributeValue("http://schemas.android.com/apk/res/android", "layout_" + (name.EndsWith("Of") ? "to" + name : char.ToLowerInvariant(name[0]) + name.Substring(1)));
                if (v == "true") lp.AddRule(rule);
                else if (v != null && v.Contains('/')) lp.AddRule(rule, Android.Host.Device.Current.ResourceId("Id", v.Substring(v.IndexOf('/') + 1)));
            }
            return lp;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }

        public new class LayoutParams : ViewGroup.MarginLayoutParams
        {
            private const int True = -1;
            private readonly int[] rules = new int[22];

            public LayoutParams(int width, int height) : base(width, height) { }

            public void AddRule(LayoutRules verb) { rules[(int)verb] = True; }

            public void AddRule(LayoutRules verb, int subject) { rules[(int)verb] = subject; }

            public int GetRule(LayoutRules verb) { return rules[(int)verb]; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) { }
    }

    /// <summary>
    /// Does no scrolling here. Unlike Android's ScrollView, it has no touch handling and no clamped
    /// ScrollTo.
    /// </summary>
    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public virtual bool FullScroll(FocusSearchDirection direction)
        {
            int x = 0;
            if (direction == FocusSearchDirection.Right && ChildCount > 0) x = GetChildAt(0).Width;
            ScrollTo(x, ScrollY);
            return false;
        }

        public override void ScrollTo(int x, int y)
        {
            if (ChildCount == 0) return;
            base.ScrollTo(Clamp(x, Width - PaddingRight - PaddingLeft, GetChildAt(0).Width), y);
        }

        private static int Clamp(int n, int my, int child)
        {
            if (my >= child || n < 0) return 0;
            if (my + n > child) return child - my;
            return n;
        }

        // As Android's: a sideways move past the touch slop is taken from the children and drags the content.
        private float lastMotionX;
        private bool beingDragged;

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down) { lastMotionX = ev.GetX(); beingDragged = false; }
            else if (ev.Action == MotionEventActions.Move && Math.Abs(ev.GetX() - lastMotionX) > 8 * Resources.DisplayMetrics.Density) { beingDragged = true; lastMotionX = ev.GetX(); }
            else if (ev.Action == MotionEventActions.Up || ev.Action == MotionEventActions.Cancel) beingDragged = false;
            return beingDragged;
        }

        /// <summary>
        /// Unlike Android, lifting the finger starts no fling, so the content stops where the drag
        /// leaves it.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent ev)
        {
            if (ev.Action == MotionEventActions.Down) lastMotionX = ev.GetX();
            else if (ev.Action == MotionEventActions.Move)
            {
                ScrollTo(ScrollX + (int)(lastMotionX - ev.GetX()), ScrollY);
                lastMotionX = ev.GetX();
            }
            return true;
        }
    }

    public class ProgressBar : View
    {
        private int progress;
        private int max = 100;
        private bool indeterminate;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public virtual bool Indeterminate { get { return indeterminate; } set { indeterminate = value; } }

        public virtual int Progress { get { return progress; } set { SetProgressInternal(value, false); } }

        /// <summary>
        /// The animate flag is ignored. On Android it only animates the drawn bar, and the value is
        /// set at once.
        /// </summary>
        public virtual void SetProgress(int progress, bool animate) { SetProgressInternal(progress, false); }

        public virtual int Max
        {
            get { return max; }
            set
            {
                max = Math.Max(0, value);
                if (progress > max) SetProgressInternal(max, false);
            }
        }

        internal void SetProgressInternal(int value, bool fromUser)
        {
            int clamped = Math.Max(0, Math.Min(max, value));
            if (clamped == progress) return;
            progress = clamped;
            OnProgressRefresh(fromUser);
        }

        internal virtual void OnProgressRefresh(bool fromUser) { }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context) : base(context) { }
    }

    public class SeekBar : AbsSeekBar
    {
        public SeekBar(Context context) : base(context) { }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        internal override void OnProgressRefresh(bool fromUser)
        {
            EventHandler<ProgressChangedEventArgs> handler = ProgressChanged;
            if (handler != null) handler(this, new ProgressChangedEventArgs());
        }

        /// <summary>
        /// Empty here, unlike Xamarin's, which carries Progress and FromUser.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
        }
    }

    public class NumberPicker : LinearLayout
    {
        private int minValue;
        private int maxValue;
        private int value;
        private string[] displayedValues;
        private bool wrapSelectorWheel;
        // The picker's input field, showing the selected value as Android's does.
        private readonly TextView input;

        public NumberPicker(Context context) : this(context, null) { }
        public NumberPicker(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public NumberPicker(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Orientation = Orientation.Vertical;
            AddView(input = new TextView(context));
            ShowValue();
        }

        private void ShowValue()
        {
            input.Text = displayedValues == null ? value.ToString() : displayedValues[value - minValue];
        }

        public virtual int MinValue
        {
            get { return minValue; }
            set
            {
                if (value < 0) throw new ArgumentException("Minimum is negative");
                minValue = value;
                if (minValue > this.value) this.value = minValue;
                ShowValue();
            }
        }

        public virtual int MaxValue
        {
            get { return maxValue; }
            set
            {
                if (value < 0) throw new ArgumentException("Maximum is negative");
                maxValue = value;
                if (maxValue < this.value) this.value = maxValue;
                ShowValue();
            }
        }

        public virtual int Value
        {
            get { return value; }
            // This always clamps. On Android, with WrapSelectorWheel set, an out-of-range value
            // wraps around instead.
            set { this.value = Math.Max(minValue, Math.Min(maxValue, value)); ShowValue(); }
        }

        public virtual bool WrapSelectorWheel { get { return wrapSelectorWheel; } set { wrapSelectorWheel = value; } }

        public virtual void SetDisplayedValues(string[] displayedValues)
        {
            if (displayedValues != null && displayedValues.Length < maxValue - minValue + 1)
                throw new ArgumentException("Fewer displayed values than " + (maxValue - minValue + 1));
            this.displayedValues = displayedValues;
            ShowValue();
        }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        protected BaseAdapter() { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        protected abstract IAdapter RawAdapter { get; }

        public abstract void SetSelection(int position);

        public Java.Lang.Object GetItemAtPosition(int position)
        {
            IAdapter adapter = RawAdapter;
            return adapter == null || position < 0 ? null : adapter.GetItem(position);
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool PerformItemClick(View view, int position, long id)
        {
            EventHandler<ItemClickEventArgs> handler = ItemClick;
            if (handler == null) return false;
            handler(this, new ItemClickEventArgs(position));
            return true;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>
        /// Holds only Position here. Xamarin's also carries Parent, View and Id.
        /// </summary>
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }
            public int Position { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public abstract T Adapter { get; set; }

        protected override IAdapter RawAdapter { get { return Adapter; } }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ListView : AbsListView
    {
        private IListAdapter adapter;
        private Drawable divider;
        private int dividerHeight;

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override IListAdapter Adapter { get { return adapter; } set { adapter = value; } }

        public virtual Drawable Divider { get { return divider; } set { divider = value; } }

        public virtual int DividerHeight { get { return dividerHeight; } set { dividerHeight = value; } }

        /// <summary>
        /// Empty here. Android scrolls the list to show that row.
        /// </summary>
        public override void SetSelection(int position) { }

        // Every row comes from the adapter at layout time (no recycling of rows off screen).
        private IListAdapter filledFrom;

        internal void FillRows()
        {
            int count = adapter == null ? 0 : adapter.Count;
            if (filledFrom == adapter && ChildCount == count) return;
            filledFrom = adapter;
            List<View> old = new List<View>();
            for (int i = 0; i < ChildCount; i++) old.Add(GetChildAt(i));
            RemoveAllViews();
            for (int i = 0; i < count; i++) AddView(adapter.GetView(i, i < old.Count ? old[i] : null, this));
        }

        // A tap on a row clicks its item.
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (!Enabled || e.Action != MotionEventActions.Up) return true;
            for (int i = 0; i < ChildCount; i++)
            {
                View row = GetChildAt(i);
                if (e.GetY() + ScrollY >= row.Top && e.GetY() + ScrollY < row.Bottom) { PerformItemClick(row, i, adapter.GetItemId(i)); break; }
            }
            return true;
        }
    }

    public class RemoteViews : Java.Lang.Object
    {
        private readonly string packageName;
        private readonly int layoutId;
        private readonly Dictionary<int, string> texts = new Dictionary<int, string>();
        private readonly Dictionary<int, Bitmap> bitmaps = new Dictionary<int, Bitmap>();
        private readonly Dictionary<int, List<RemoteViews>> addedViews = new Dictionary<int, List<RemoteViews>>();
        private readonly Dictionary<int, PendingIntent> clickIntents = new Dictionary<int, PendingIntent>();

        public RemoteViews(string packageName, int layoutId)
        {
            this.packageName = packageName;
            this.layoutId = layoutId;
        }

        public void SetTextViewText(int viewId, string text) { texts[viewId] = text; }

        /// <summary>
        /// This method, SetTextColor and SetInt record nothing, so Apply cannot replay them as
        /// Android's RemoteViews does.
        /// </summary>
        public void SetTextViewTextSize(int viewId, int units, float size) { }

        public void SetTextColor(int viewId, Color color) { }

        public void SetImageViewBitmap(int viewId, Bitmap bitmap) { bitmaps[viewId] = bitmap; }

        public void SetInt(int viewId, string methodName, int value) { }

        public void SetOnClickPendingIntent(int viewId, PendingIntent pendingIntent) { clickIntents[viewId] = pendingIntent; }

        public void RemoveAllViews(int viewId) { addedViews.Remove(viewId); }

        public void AddView(int viewId, RemoteViews nestedView)
        {
            if (!addedViews.TryGetValue(viewId, out List<RemoteViews> list))
            {
                list = new List<RemoteViews>();
                addedViews[viewId] = list;
            }
            list.Add(nestedView);
        }

        /// <summary>Inflates the layout and applies the texts, bitmaps and added views set; an id not in the layout is skipped, as Android does.</summary>
        public View Apply(Context context, ViewGroup parent)
        {
            View root = LayoutInflater.From(context).Inflate(layoutId, parent, false);
            foreach (var t in texts) if (root.FindViewById(t.Key) is TextView tv) tv.Text = t.Value;
            foreach (var b in bitmaps) if (root.FindViewById(b.Key) is ImageView iv) iv.SetImageBitmap(b.Value);
            foreach (var a in addedViews)
                if (root.FindViewById(a.Key) is ViewGroup group)
                    foreach (RemoteViews nested in a.Value) group.AddView(nested.Apply(context, group));
            // The click PendingIntents are not hooked to any view here. Android's Apply makes each
            // view fire its intent when clicked.
            return root;
        }

        /// <summary>The copy another process gets, as the RemoteViews is parcelled (bitmaps with it).</summary>
        internal RemoteViews Parcel()
        {
            RemoteViews copy = new RemoteViews(packageName, layoutId);
            foreach (var t in texts) copy.texts[t.Key] = t.Value;
            foreach (var b in bitmaps) copy.bitmaps[b.Key] = b.Value?.Copy(Bitmap.Config.Argb8888, false);
            foreach (var a in addedViews) copy.addedViews[a.Key] = a.Value.ConvertAll(v => v.Parcel());
            foreach (var c in clickIntents) copy.clickIntents[c.Key] = c.Value;
            return copy;
        }

        /// <summary>The click PendingIntents set, by view id.</summary>
        internal IDictionary<int, PendingIntent> ClickIntents { get { return clickIntents; } }
    }

    public class Toast : Java.Lang.Object
    {
        private Toast() { }

        // The device shows no toasts.
        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast(); }

        public virtual void Show() { }
    }
}
