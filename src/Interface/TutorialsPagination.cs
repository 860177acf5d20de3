/*
 * Draws a row of rounded page indicators on black, highlighting the current page. Initialize must
 * receive the page count and display metrics before layout, because it scales the spacing and
 * sizes by the rounded-up density and OnMeasure sizes the view from them. SetPageIndicator records
 * the page and redraws only after the view has been drawn at least once.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using ActivityTracker.Engine;
using System;
using Android.Util;
using Android.App;

namespace ActivityTracker.Interface
{
    [Register("ActivityTracker.Interface.TutorialsPagination")]
    public class TutorialsPagination : View
    {
        private Context paginationContext;
        private DisplayMetrics displayMetrics;

        private int pageCount = 0;
        private int currentPage = 0;

        /// <summary>
        /// Base sizes in unscaled units; Initialize multiplies these fields in place.
        /// </summary>
        private int spacer = 5;

        private float scale = 0;
        private float pageIndicatorWidth = 15.0f;
        private float pageIndicatorHeight = 5.0f;
        private bool initialRun = true;

        private Color selectedPageColor = Color.Gray;
        private Color pagesColor = Color.DarkGray;

        public TutorialsPagination(Context context) : base(context)
        {
            init(context);
        }

        public TutorialsPagination(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            init(context);
        }

        public TutorialsPagination(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context);
        }

        private void init(Context ctx)
        {
            paginationContext = ctx;
        }

        public void Initialize(int pageCount, DisplayMetrics displayMetrics)
        {
            this.pageCount = pageCount;
            this.displayMetrics = displayMetrics;

            // The density is rounded up, so 2.625 gives 3, which turns spacer 5 into 15, width 15
            // into 45 and height 5 into 15. Because the fields are scaled in place, this should be
            // called once per view.
            scale = (float)Java.Lang.Math.Ceil((double)this.displayMetrics.ScaledDensity);

            spacer = (int)(spacer * scale);
            pageIndicatorWidth = (int)(pageIndicatorWidth * scale);
            pageIndicatorHeight = (int)(pageIndicatorHeight * scale);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Ignores the parent's specs. Four pages at scale 3 give 4*45 + 5*15 = 255 wide and 15
            // + 2*15 = 45 high.
            SetMeasuredDimension((int)(pageIndicatorWidth * pageCount + (pageCount + 1) * spacer), (int)(pageIndicatorHeight + 2 * spacer));
        }

        protected override void OnDraw(Canvas canvas)
        {
            // Records that a first draw happened, so later SetPageIndicator calls invalidate.
            initialRun = false;

            canvas.DrawColor(Color.Black);

            float pageIndicatorLeft = 0 + spacer;
            float pageIndicatorTop = 0 + spacer;
            float pageIndicatorRight = pageIndicatorLeft + pageIndicatorWidth;
            float pageIndicatorBottom = pageIndicatorTop + pageIndicatorHeight;

            // The corner radius scales too, for example 15 at scale 3.
            float rounding = 5 * scale;

            Paint indicatorBg = new Paint();
            indicatorBg.SetStyle(Paint.Style.Fill);
            indicatorBg.AntiAlias = true;

            for (int i = 0; i < pageCount; i++)
            {
                indicatorBg.Color = pagesColor;

                if (i == currentPage)
                {
                    indicatorBg.Color = selectedPageColor;
                }

                RectF rect = new RectF(pageIndicatorLeft, pageIndicatorTop, pageIndicatorRight, pageIndicatorBottom);
                canvas.DrawRoundRect(rect, rounding, rounding, indicatorBg);

                // Each next indicator starts one spacer past the previous one, giving lefts of 15,
                // 75 and 135 at scale 3.
                pageIndicatorLeft = pageIndicatorRight + spacer;
                pageIndicatorRight = pageIndicatorLeft + pageIndicatorWidth;
            }
        }

        public void SetPageIndicator(int newPage)
        {
            currentPage = newPage;

            // Before the first draw the page is only stored, and the first OnDraw picks it up.
            if (!initialRun)
            {
                Invalidate();
            }
        }
    }
}
