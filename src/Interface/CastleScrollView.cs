/*
 * A horizontal scroll view that raises ScrollChanged on every change of scroll position, and
 * raises ScrollReachedLeftLimit whenever the new horizontal offset is zero. It registers itself as
 * its own touch listener, so each touch passes through OnTouch, which forwards it to the base
 * touch handling and swallows any exception that handling throws.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Runtime;
using Android.Graphics;

namespace ActivityTracker.Interface
{
	[Register("ActivityTracker.Engine.CastleScrollView")]
	public class CastleScrollView : HorizontalScrollView, View.IOnTouchListener
	{
		private Context scrollViewContext;

		public delegate void ScrollChangedEventHandler(object sender, EventArgs e);
		public delegate void ScrollReachedLeftLimitEventHandler(object sender, EventArgs e);

		public event ScrollChangedEventHandler ScrollChanged;
		public event ScrollReachedLeftLimitEventHandler ScrollReachedLeftLimit;

		public int PreviousContentWidth { get; set; }

		public CastleScrollView(Context context) : base(context)
		{
			init(context);
		}

		public CastleScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init(context);
		}

		public CastleScrollView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			init(context);
		}

		private void init(Context ctx)
		{
			this.scrollViewContext = ctx;
			// All three constructors end here, so the view's own OnTouch runs for every touch,
			// however the view was created or inflated.
			this.SetOnTouchListener(this);
		}

		protected override void OnDraw(Canvas canvas)
		{
			base.OnDraw(canvas);
		}

		protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
			base.OnScrollChanged(l, t, oldl, oldt);

			if (ScrollChanged != null)
			{
				this.ScrollChanged(this, new EventArgs());
			}

			// This is checked after ScrollChanged is raised, so subscribers see the general change
			// first. It fires again for each later change that still lands at offset zero.
			if (this.ScrollX == 0)
			{
				if (ScrollReachedLeftLimit != null)
				{
					this.ScrollReachedLeftLimit(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Sends touches to the normal touch handling. If it throws, the error is logged and the
		/// event is reported as handled, so the view does not run the same handling again.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			try
			{
				return this.OnTouchEvent(e);
			}
			catch (System.Exception ex)
			{
				Toolkit.Log(string.Format("Exception raised on CustomCastles where VelocityTracker.Clear() is called on a disposed object. Exception message: {0}", ex));

			}
			return true;
		}
	}
}
