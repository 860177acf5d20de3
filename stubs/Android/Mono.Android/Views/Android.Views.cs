// Stand-in for Mono.Android: Android.Views (View, ViewGroup, MotionEvent, GestureDetector, LayoutInflater, ViewTreeObserver, Window...) - members the app calls; view state kept in fields; touch dispatch and gestures as Android's.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        Center = 17
    }

    public enum TextAlignment
    {
        Center = 4
    }

    public enum DescendantFocusability
    {
        BlockDescendants = 393216
    }

    public enum FocusSearchDirection
    {
        Right = 66
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        HardwareAccelerated = 16777216
    }

    public interface IViewParent : IJavaObject
    {
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        private const int MeasureSpecModeMask = 3 << 30;
        private const int MeasureSpecUnspecified = 0;

        private readonly Context context;
        private int id = NoId;
        private ViewStates visibility = ViewStates.Visible;
        private float alpha = 1f;
        private bool enabled = true;
        private bool clickable;
        private ViewGroup.LayoutParams layoutParameters;
        private Java.Lang.Object tag;
        private Drawable background;
        private int left, top, right, bottom;
        private int measuredWidth, measuredHeight;
        private int minimumHeight;
        private int paddingLeft, paddingTop, paddingRight, paddingBottom;
        private int scrollX, scrollY;
        private bool verticalFadingEdgeEnabled;
        private bool horizontalScrollBarEnabled = true;
        private TextAlignment textAlignment;
        private StateListAnimator stateListAnimator;
        private IOnTouchListener onTouchListener;
        private TouchListenerImplementor touchImplementor;
        private ViewTreeObserver viewTreeObserver;
        private ViewPropertyAnimator animator;
        private EventHandler click;
        private EventHandler<TouchEventArgs> touch;
        private EventHandler<LayoutChangeEventArgs> layoutChange;

        private IViewParent parent;

        public View(Context context) { this.context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }

        public Context Context { get { return context; } }
        public Resources Resources { get { return context == null ? null : context.Resources; } }

        public virtual int Id { get { return id; } set { id = value; } }
        public virtual ViewStates Visibility { get { return visibility; } set { visibility = value; RequestLayout(); } }
        public virtual float Alpha { get { return alpha; } set { alpha = value; } }
        public virtual bool Enabled { get { return enabled; } set { enabled = value; } }
        public virtual bool Clickable { get { return clickable; } set { clickable = value; } }
        public virtual ViewGroup.LayoutParams LayoutParameters { get { return layoutParameters; } set { layoutParameters = value; RequestLayout(); } }
        public virtual Java.Lang.Object Tag { get { return tag; } set { tag = value; } }
        public virtual Drawable Background { get { return background; } set { background = value; } }
        public virtual TextAlignment TextAlignment { get { return textAlignment; } set { textAlignment = value; } }
        public virtual StateListAnimator StateListAnimator { get { return stateListAnimator; } set { stateListAnimator = value; } }
        public virtual bool VerticalFadingEdgeEnabled { get { return verticalFadingEdgeEnabled; } set { verticalFadingEdgeEnabled = value; } }
        public virtual bool HorizontalScrollBarEnabled { get { return horizontalScrollBarEnabled; } set { horizontalScrollBarEnabled = value; } }

        public IViewParent Parent { get { return parent; } }

        internal void AssignParent(IViewParent parent) { this.parent = parent; }

        public virtual View RootView
        {
            get
            {
                View v = this;
                while (v.Parent is View p) v = p;
                return v;
            }
        }

        public int Left { get { return left; } }
        public int Top { get { return top; } }
        public int Right { get { return right; } }
        public int Bottom { get { return bottom; } }
        public int Width { get { return right - left; } }
        public int Height { get { return bottom - top; } }
        public int MeasuredWidth { get { return measuredWidth & 0xffffff; } }
        public int MeasuredHeight { get { return measuredHeight & 0xffffff; } }

        public int PaddingLeft { get { return paddingLeft; } }
        public int PaddingTop { get { return paddingTop; } }
        public int PaddingRight { get { return paddingRight; } }
        public int PaddingBottom { get { return paddingBottom; } }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            paddingLeft = left; paddingTop = top; paddingRight = right; paddingBottom = bottom;
        }

        public virtual void SetMinimumHeight(int minHeight) { minimumHeight = minHeight; }

        /// <summary>
        /// The color is ignored and Background stays as it was, unlike Android, which sets a
        /// ColorDrawable background.
        /// </summary>
        public virtual void SetBackgroundColor(Color color) { }

        public int ScrollX { get { return scrollX; } set { ScrollTo(value, scrollY); } }
        public int ScrollY { get { return scrollY; } set { ScrollTo(scrollX, value); } }

        public virtual void ScrollTo(int x, int y)
        {
            // Only OnScrollChanged runs after the move; Android also invalidates the view and
            // wakes its scroll bars.
            if (x == scrollX && y == scrollY) return;
            int oldX = scrollX, oldY = scrollY;
            scrollX = x;
            scrollY = y;
            OnScrollChanged(scrollX, scrollY, oldX, oldY);
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt) { }

        public ViewTreeObserver ViewTreeObserver
        {
            get
            {
                if (viewTreeObserver == null) viewTreeObserver = new ViewTreeObserver();
                return viewTreeObserver;
            }
        }

        public ViewPropertyAnimator Animate()
        {
            if (animator == null) animator = new ViewPropertyAnimator(this);
            return animator;
        }

        // The device redraws and lays out again after any of these.
        internal static int Changes;
        /// <summary>
        /// Both calls only count in Changes; Android schedules a redraw, and RequestLayout there
        /// also marks each parent up the tree.
        /// </summary>
        public void Invalidate() { Changes++; }
        public virtual void RequestLayout() { Changes++; }
        internal ViewTreeObserver ObserverIfAny { get { return viewTreeObserver; } }

        public View FindViewById(int id)
        {
            if (id == NoId) return null;
            return FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)FindViewById(id);
        }

        internal virtual View FindViewTraversal(int id)
        {
            return this.id == id ? this : null;
        }

        public void SetOnTouchListener(IOnTouchListener l) { onTouchListener = l; }

        public event EventHandler Click
        {
            add { click += value; Clickable = true; }
            remove { click -= value; }
        }

        public event EventHandler<TouchEventArgs> Touch
        {
            add
            {
                touch += value;
                if (touchImplementor == null) touchImplementor = new TouchListenerImplementor(this);
                SetOnTouchListener(touchImplementor);
            }
            remove
            {
                touch -= value;
                if (touch == null && onTouchListener == touchImplementor) SetOnTouchListener(null);
            }
        }

        public event EventHandler<LayoutChangeEventArgs> LayoutChange
        {
            add { layoutChange += value; }
            remove { layoutChange -= value; }
        }

        public virtual bool PerformClick()
        {
            EventHandler handler = click;
            if (handler == null) return false;
            handler(this, EventArgs.Empty);
            return true;
        }

        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (enabled && onTouchListener != null && onTouchListener.OnTouch(this, e)) return true;
            return OnTouchEvent(e);
        }

        // A clickable view takes the gesture and clicks when the finger goes up inside it.
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!clickable) return false;
            // Unlike Android, there is no touch slop around the bounds, no pressed state and no
            // long click, and the click runs at once rather than being posted.
            if (enabled && e.Action == MotionEventActions.Up && e.GetX() >= 0 && e.GetY() >= 0 && e.GetX() < Width && e.GetY() < Height) PerformClick();
            return true;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The height minimum ignores the background's minimum size, and the width minimum is
            // 0, unlike Android's suggested minimum size.
            SetMeasuredDimension(DefaultSize(0, widthMeasureSpec), DefaultSize(minimumHeight, heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        public static int ResolveSize(int size, int measureSpec)
        {
            int mode = measureSpec & MeasureSpecModeMask, specSize = measureSpec & ~MeasureSpecModeMask;
            return mode == MeasureSpecUnspecified ? size : mode == 1 << 30 ? specSize : Math.Min(size, specSize);
        }

        private static int DefaultSize(int size, int measureSpec)
        {
            if ((measureSpec & MeasureSpecModeMask) == MeasureSpecUnspecified) return size;
            return measureSpec & ~MeasureSpecModeMask;
        }

        public virtual void Layout(int l, int t, int r, int b)
        {
            int oldL = left, oldT = top, oldR = right, oldB = bottom;
            bool changed = l != oldL || t != oldT || r != oldR || b != oldB;
            left = l; top = t; right = r; bottom = b;
            if (changed && (r - l != oldR - oldL || b - t != oldB - oldT)) OnSizeChanged(r - l, b - t, oldR - oldL, oldB - oldT);
            OnLayout(changed, l, t, r, b);
            EventHandler<LayoutChangeEventArgs> handler = layoutChange;
            // This fires on every Layout call with empty args, unlike Android, which passes the
            // new and old bounds and notifies only when the frame changed or a layout was
            // required.
            if (handler != null) handler(this, new LayoutChangeEventArgs());
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        public virtual void Draw(Canvas canvas)
        {
            // No background, scroll bars or foreground are drawn, unlike Android, which draws the
            // background before OnDraw and decorations after DispatchDraw.
            OnDraw(canvas);
            DrawnTexts = canvas.Texts;
            DispatchDraw(canvas);
        }

        // The texts the last OnDraw drew on its canvas (the screen lists them).
        internal System.Collections.Generic.List<(string text, float x, float y)> DrawnTexts { get; private set; }

        protected virtual void OnDraw(Canvas canvas) { }

        protected virtual void DispatchDraw(Canvas canvas) { }

        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
        }

        private sealed class TouchListenerImplementor : Java.Lang.Object, IOnTouchListener
        {
            private readonly View owner;
            public TouchListenerImplementor(View owner) { this.owner = owner; }
            public bool OnTouch(View v, MotionEvent e)
            {
                EventHandler<TouchEventArgs> handler = owner.touch;
                if (handler == null) return false;
                TouchEventArgs args = new TouchEventArgs(true, e);
                handler(v, args);
                return args.Handled;
            }
        }
    }

    public abstract class ViewGroup : View, IViewParent
    {
        private readonly List<View> children = new List<View>();
        private DescendantFocusability descendantFocusability;

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public int ChildCount { get { return children.Count; } }

        public View GetChildAt(int index)
        {
            return index < 0 || index >= children.Count ? null : children[index];
        }

        public int IndexOfChild(View child) { return children.IndexOf(child); }

        public virtual void AddView(View child)
        {
            if (child == null) throw new ArgumentException("No child view given");
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("Child view has a parent already");
            if (child.LayoutParameters == null) child.LayoutParameters = GenerateDefaultLayoutParams();
            children.Add(child);
            child.AssignParent(this);
            RequestLayout();
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && children.Remove(view)) view.AssignParent(null);
            RequestLayout();
        }

        public virtual void RemoveAllViews()
        {
            foreach (View child in children) child.AssignParent(null);
            children.Clear();
            RequestLayout();
        }

        // layout_width / layout_height of an inflated child.
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
        {
            // A MarginLayoutParams is returned and no margins are read, unlike Android's base
            // ViewGroup, which returns plain LayoutParams from the attributes.
            return new MarginLayoutParams(Android.Host.Device.Dimension(this, attrs, "layout_width"), Android.Host.Device.Dimension(this, attrs, "layout_height"));
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) { return false; }

        private View touchTarget;

        // As Android's: the down goes to the topmost child under it that takes it, the rest of the
        // gesture to that child; else to this view itself.
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                touchTarget = null;
                if (!OnInterceptTouchEvent(e))
                {
                    for (int i = children.Count - 1; i >= 0; i--)
                    {
                        View c = children[i];
                        float x = e.GetX() + ScrollX - c.Left, y = e.GetY() + ScrollY - c.Top;
                        // Children are tested only against their bounds and the Visible state,
                        // with no transforms, and there is no disallow-intercept flag, unlike
                        // Android.
                        if (c.Visibility != ViewStates.Visible || x < 0 || y < 0 || x >= c.Width || y >= c.Height) continue;
                        if (DispatchToChild(c, e)) { touchTarget = c; return true; }
                    }
                }
            }
            else if (touchTarget != null)
            {
                View target = touchTarget;
                MotionEventActions action = e.Action;
                if (action == MotionEventActions.Up || action == MotionEventActions.Cancel) touchTarget = null;
                else if (OnInterceptTouchEvent(e))
                {
                    touchTarget = null;
                    e.Action = MotionEventActions.Cancel;
                    DispatchToChild(target, e);
                    e.Action = action;
                    return true;
                }
                return DispatchToChild(target, e);
            }
            return base.DispatchTouchEvent(e);
        }

        private bool DispatchToChild(View c, MotionEvent e)
        {
            float dx = ScrollX - c.Left, dy = ScrollY - c.Top;
            e.OffsetLocation(dx, dy);
            bool handled = c.DispatchTouchEvent(e);
            e.OffsetLocation(-dx, -dy);
            return handled;
        }

        public virtual DescendantFocusability DescendantFocusability { get { return descendantFocusability; } set { descendantFocusability = value; } }

        protected virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        // Each shown child draws on a canvas of its own size (nothing is rendered).
        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (View child in children.ToArray())
            {
                if (child.Visibility == ViewStates.Visible && child.Width > 0 && child.Height > 0)
                    child.Draw(new Canvas(Bitmap.CreateBitmap(child.Width, child.Height, Bitmap.Config.Argb8888)));
            }
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (View child in children)
            {
                View found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }
        }
    }

    public enum MetaKeyStates
    {
        None = 0
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private float x, y;

        private MotionEvent() { }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            // metaState is dropped, unlike Android's MotionEvent, which keeps it, and a new object
            // is made each time rather than taken from a pool.
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, x = x, y = y };
        }

        public static MotionEvent Obtain(MotionEvent other)
        {
            return new MotionEvent { DownTime = other.DownTime, EventTime = other.EventTime, Action = other.Action, x = other.x, y = other.y };
        }

        public MotionEventActions Action { get; set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }

        public float GetX() { return x; }
        public float GetY() { return y; }

        public void SetLocation(float x, float y) { this.x = x; this.y = y; }
        public void OffsetLocation(float deltaX, float deltaY) { x += deltaX; y += deltaY; }
    }

    // As Android's GestureDetector; its timed messages (show press, long press, tap confirmed)
    // are looked at when the next event comes, and the tap confirmation runs on the UI queue.
    public class GestureDetector : Java.Lang.Object
    {
        private const int TapTimeout = 100, LongPressTimeout = 500, DoubleTapTimeout = 300;
        private readonly IOnGestureListener listener;
        private readonly IOnDoubleTapListener doubleTapListener;
        private readonly int touchSlopSquare, minFlingVelocity, maxFlingVelocity;
        private MotionEvent currentDown;
        private float lastX, lastY;
        private bool stillDown, inLongPress, showPressed, alwaysInTapRegion, tapPending, deferConfirmSingleTap;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.listener = listener;
            doubleTapListener = listener as IOnDoubleTapListener;
            float density = context == null ? 1 : context.Resources.DisplayMetrics.Density;
            int slop = (int)(8 * density + 0.5f);
            touchSlopSquare = slop * slop;
            minFlingVelocity = (int)(50 * density + 0.5f);
            maxFlingVelocity = (int)(8000 * density + 0.5f);
        }

        public bool IsLongpressEnabled { get; set; } = true;

        public virtual bool OnTouchEvent(MotionEvent ev)
        {
            bool handled = false;
            float x = ev.GetX(), y = ev.GetY();
            if (ev.Action != MotionEventActions.Down && stillDown) Timers(ev.EventTime);
            switch (ev.Action)
            {
                case MotionEventActions.Down:
                    tapPending = doubleTapListener != null;
                    lastX = x; lastY = y;
                    currentDown = MotionEvent.Obtain(ev);
                    alwaysInTapRegion = stillDown = true;
                    inLongPress = showPressed = deferConfirmSingleTap = false;
                    handled |= listener.OnDown(ev);
                    break;
                case MotionEventActions.Move:
                    if (inLongPress || currentDown == null) break;
                    float scrollX = lastX - x, scrollY = lastY - y;
                    if (alwaysInTapRegion)
                    {
                        float dx = x - currentDown.GetX(), dy = y - currentDown.GetY();
                        if (dx * dx + dy * dy > touchSlopSquare)
                        {
                            handled = listener.OnScroll(currentDown, ev, scrollX, scrollY);
                            lastX = x; lastY = y;
                            alwaysInTapRegion = tapPending = false;
                        }
                    }
                    else if (Math.Abs(scrollX) >= 1 || Math.Abs(scrollY) >= 1)
                    {
                        handled = listener.OnScroll(currentDown, ev, scrollX, scrollY);
                        lastX = x; lastY = y;
                    }
                    break;
                case MotionEventActions.Up:
                    stillDown = false;
                    if (currentDown == null) break;
                    if (inLongPress)
                    {
                        inLongPress = tapPending = false;
                    }
                    else if (alwaysInTapRegion)
                    {
                        handled = listener.OnSingleTapUp(ev);
                        if (deferConfirmSingleTap) doubleTapListener.OnSingleTapConfirmed(ev);
                        else if (tapPending)
                        {
                            MotionEvent down = currentDown;
                            Android.Host.Device.Current.Post(() => { if (tapPending && !stillDown && currentDown == down) { tapPending = false; doubleTapListener.OnSingleTapConfirmed(down); } });
                        }
                    }
                    else
                    {
                        // The velocity is the average over the whole gesture from down to up,
                        // unlike Android, which asks a VelocityTracker for the recent speed.
                        float dt = Math.Max(1, ev.EventTime - currentDown.EventTime) / 1000f;
                        float vx = Math.Clamp((x - currentDown.GetX()) / dt, -maxFlingVelocity, maxFlingVelocity);
                        float vy = Math.Clamp((y - currentDown.GetY()) / dt, -maxFlingVelocity, maxFlingVelocity);
                        if (Math.Abs(vy) > minFlingVelocity || Math.Abs(vx) > minFlingVelocity) handled = listener.OnFling(currentDown, ev, vx, vy);
                    }
                    break;
                case MotionEventActions.Cancel:
                    stillDown = inLongPress = tapPending = false;
                    break;
            }
            return handled;
        }

        private void Timers(long now)
        {
            long down = currentDown.EventTime;
            if (!showPressed && alwaysInTapRegion && now >= down + TapTimeout) { showPressed = true; listener.OnShowPress(currentDown); }
            if (tapPending && now >= down + DoubleTapTimeout) { tapPending = false; deferConfirmSingleTap = true; }
            if (IsLongpressEnabled && !inLongPress && alwaysInTapRegion && now >= down + TapTimeout + LongPressTimeout)
            {
                tapPending = deferConfirmSingleTap = false;
                inLongPress = true;
                listener.OnLongPress(currentDown);
            }
        }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        /// <summary>
        /// Only OnSingleTapConfirmed is declared, and no double tap is detected, unlike Android,
        /// whose listener also has OnDoubleTap and OnDoubleTapEvent.
        /// </summary>
        public interface IOnDoubleTapListener : IJavaObject
        {
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public SimpleOnGestureListener() { }
            public virtual bool OnDown(MotionEvent e) { return false; }
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
            public virtual bool OnSingleTapConfirmed(MotionEvent e) { return false; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;

        protected LayoutInflater(Context context) { this.context = context; }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public virtual View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) { return Android.Host.Device.Current.Inflate(context, resource, root, attachToRoot); }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        internal ViewTreeObserver() { }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener victim)
        {
            if (victim == null) throw new ArgumentException("No listener given");
            globalLayoutListeners.Add(victim);
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim) { globalLayoutListeners.Remove(victim); }

        public void DispatchOnGlobalLayout()
        {
            foreach (IOnGlobalLayoutListener l in globalLayoutListeners.ToArray()) l.OnGlobalLayout();
        }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View view;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        // Runs through to its end value at once.
        public ViewPropertyAnimator Alpha(float value) { view.Alpha = value; return this; }

        /// <summary>
        /// The duration is ignored, because Alpha already applied its value; Android uses it as the
        /// animation's length.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration) { return this; }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public WindowManagerFlags Flags { get; set; }

        public int CopyFrom(WindowManagerLayoutParams o)
        {
            int changes = 0;
            if (o == null) return changes;
            if (Width != o.Width || Height != o.Height) changes |= 1;
            if (Flags != o.Flags) changes |= 4;
            Width = o.Width;
            Height = o.Height;
            Flags = o.Flags;
            return changes;
        }
    }

    public class Window : Java.Lang.Object
    {
        private readonly Context context;
        private readonly WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();
        private View decorView;

        public Window(Context context) { this.context = context; }

        public virtual WindowManagerLayoutParams Attributes
        {
            get { return attributes; }
            set { attributes.CopyFrom(value); }
        }

        public virtual View DecorView
        {
            get
            {
                // The decor is a plain FrameLayout with no children, unlike Android's DecorView,
                // which holds the title and content areas.
                if (decorView == null) decorView = new FrameLayout(context);
                return decorView;
            }
        }

        public virtual void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            attributes.Flags = (attributes.Flags & ~mask) | (flags & mask);
        }

        public virtual void SetClipToOutline(bool clipToOutline) { }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        private readonly int realWidth;
        private readonly int realHeight;

        public Display(int realWidth, int realHeight)
        {
            this.realWidth = realWidth;
            this.realHeight = realHeight;
        }

        public void GetRealSize(Point outSize)
        {
            outSize.X = realWidth;
            outSize.Y = realHeight;
        }
    }
}
