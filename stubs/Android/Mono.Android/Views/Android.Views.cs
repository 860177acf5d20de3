// Stand-in for Mono.Android: Android.Views (View, ViewGroup, MotionEvent, GestureDetector, LayoutInflater, ViewTreeObserver, Window...) - members the app calls, plain; view state kept in fields.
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
        Hardwareaccelerated = 16777216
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
        private Color backgroundColor;
        private int left, top, right, bottom;
        private int measuredWidth, measuredHeight;
        private int minimumWidth, minimumHeight;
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
        public virtual ViewStates Visibility { get { return visibility; } set { visibility = value; } }
        public virtual float Alpha { get { return alpha; } set { alpha = value; } }
        public virtual bool Enabled { get { return enabled; } set { enabled = value; } }
        public virtual bool Clickable { get { return clickable; } set { clickable = value; } }
        public virtual ViewGroup.LayoutParams LayoutParameters { get { return layoutParameters; } set { layoutParameters = value; } }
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
        public int MeasuredWidth { get { return measuredWidth; } }
        public int MeasuredHeight { get { return measuredHeight; } }

        public int PaddingLeft { get { return paddingLeft; } }
        public int PaddingTop { get { return paddingTop; } }
        public int PaddingRight { get { return paddingRight; } }
        public int PaddingBottom { get { return paddingBottom; } }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            paddingLeft = left; paddingTop = top; paddingRight = right; paddingBottom = bottom;
        }

        public virtual void SetMinimumHeight(int minHeight) { minimumHeight = minHeight; }

        public virtual void SetBackgroundColor(Color color) { backgroundColor = color; }

        public int ScrollX { get { return scrollX; } set { ScrollTo(value, scrollY); } }
        public int ScrollY { get { return scrollY; } set { ScrollTo(scrollX, value); } }

        public virtual void ScrollTo(int x, int y)
        {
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

        public void Invalidate() { }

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

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!clickable) return false;
            if (enabled && e != null && e.Action == MotionEventActions.Up) PerformClick();
            return true;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec)
        {
            OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(DefaultSize(minimumWidth, widthMeasureSpec), DefaultSize(minimumHeight, heightMeasureSpec));
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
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
            if (handler != null) handler(this, new LayoutChangeEventArgs(this, l, t, r, b, oldL, oldT, oldR, oldB));
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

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
            public LayoutChangeEventArgs(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                V = v; Left = left; Top = top; Right = right; Bottom = bottom;
                OldLeft = oldLeft; OldTop = oldTop; OldRight = oldRight; OldBottom = oldBottom;
            }
            public View V { get; }
            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
            public int OldLeft { get; }
            public int OldTop { get; }
            public int OldRight { get; }
            public int OldBottom { get; }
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
            if (child == null) throw new ArgumentException("Cannot add a null child view to a ViewGroup");
            if (child.LayoutParameters == null) child.LayoutParameters = GenerateDefaultLayoutParams();
            children.Add(child);
            child.AssignParent(this);
        }

        public virtual void RemoveView(View view)
        {
            if (view != null && children.Remove(view)) view.AssignParent(null);
        }

        public virtual void RemoveAllViews()
        {
            foreach (View child in children) child.AssignParent(null);
            children.Clear();
        }

        public virtual DescendantFocusability DescendantFocusability { get { return descendantFocusability; } set { descendantFocusability = value; } }

        protected virtual LayoutParams GenerateDefaultLayoutParams()
        {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (View child in children.ToArray())
            {
                if (child.Visibility == ViewStates.Visible) child.Draw(canvas);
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

    public sealed class MotionEvent : Java.Lang.Object
    {
        private float x;
        private float y;

        private MotionEvent() { }

        public MotionEventActions Action { get; set; }

        public float GetX() { return x; }
        public float GetY() { return y; }

        public void SetLocation(float x, float y) { this.x = x; this.y = y; }
    }

    public class GestureDetector : Java.Lang.Object
    {
        private readonly Context context;
        private readonly IOnGestureListener listener;

        public GestureDetector(Context context, IOnGestureListener listener)
        {
            this.context = context;
            this.listener = listener;
        }

        public virtual bool OnTouchEvent(MotionEvent ev) { return false; }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public SimpleOnGestureListener() { }
            public virtual bool OnDown(MotionEvent e) { return false; }
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) { return false; }
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) { return false; }
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) { return false; }
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context context;

        protected LayoutInflater(Context context) { this.context = context; }

        public virtual Context Context { get { return context; } }

        public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

        public virtual View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) { return null; }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> globalLayoutListeners = new List<IOnGlobalLayoutListener>();

        internal ViewTreeObserver() { }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener victim)
        {
            if (victim == null) throw new ArgumentException("The listener may not be null");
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
        private float? alpha;
        private long duration = 300;

        internal ViewPropertyAnimator(View view) { this.view = view; }

        public ViewPropertyAnimator Alpha(float value) { alpha = value; return this; }

        public ViewPropertyAnimator SetDuration(long duration) { this.duration = duration; return this; }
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
        private bool clipToOutline;

        public Window(Context context) { this.context = context; }

        public Context Context { get { return context; } }

        public virtual WindowManagerLayoutParams Attributes
        {
            get { return attributes; }
            set { attributes.CopyFrom(value); }
        }

        public virtual View DecorView
        {
            get
            {
                if (decorView == null) decorView = new FrameLayout(context);
                return decorView;
            }
        }

        public virtual void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            attributes.Flags = (attributes.Flags & ~mask) | (flags & mask);
        }

        public virtual void SetClipToOutline(bool clipToOutline) { this.clipToOutline = clipToOutline; }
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
