/*
 * Draws a row of outlined circles, one per value, whose insides fill from the bottom up to a level
 * set by each value, and adds day-of-week labels as TextViews to a separate RelativeLayout.
 * Initialize or Update stores the lists and invalidates. The next OnDraw then lays out the
 * centers, builds labels on the first run only, and starts one ValueAnimator per circle that runs
 * from the circle's previous value to its new one. Each animation frame rebuilds that circle's
 * closed arc path and invalidates again, so later OnDraw calls only paint the shared paths and
 * centers. Circles whose value reaches 1 get a check mark, and today's circle gets a thicker
 * outline.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace ActivityTracker.Interface
{
    [Register("ActivityTracker.Interface.CustomCircles")]
    class CustomCircles : View
    {
        Context customCirclesContext;
        Android.Widget.RelativeLayout labelsLayout;

        /// <summary>
        /// Seven upper-case day abbreviations, starting at the culture's first day of the week,
        /// filled by RefreshCircleTexts.
        /// </summary>
        List<string> circleText;

        List<float> prevValues;
        /// <summary>
        /// One fill level per circle; OnDraw animates circle i from prevValues[i] to values[i].
        /// </summary>
        List<float> values;

        float leftMargin;
        float circlesSpace;
        float circlesRadius;
        float innerCircleRadius;
        Toolkit.HiddenReference<List<PointF>> circleCenters;
        float circlePositionYOffset;
        float strokeWidth;
        Color borderColor;
        Color fillColor;
        float rotationAngle;

        /// <summary>
        /// Either flag makes the next OnDraw redo layout and animation; OnDraw clears both once
        /// that setup is done.
        /// </summary>
        public bool firstRun;
        public bool updateRequested;

        AnimatorSet animatorSet;
        Toolkit.HiddenReference<List<Animator>> circlesAnimators;

        /// <summary>
        /// One closed arc per circle, created only when CalculateLoadingLine first runs for that
        /// index.
        /// </summary>
        public Toolkit.HiddenReference<List<Path>> loadingLines;
        
        public CustomCircles(Context context) : base(context) { init(context); }
        public CustomCircles(Context context, IAttributeSet attrs) : base(context, attrs) { init(context); }
        public CustomCircles(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { init(context); }
        
        public void init(Context ctx)
        {
            customCirclesContext = ctx;
        }

        /// <summary>
        /// Only stores data and geometry; spacing and centers are computed in OnDraw from Width and
        /// Height. radius and positionYOffset are in pixels, and initialRotation, in degrees, moves
        /// where each arc starts.
        /// </summary>
        public void Initialize(List<float> prevValues, List<float> values, float radius, float initialRotation,
                               float positionYOffset, Android.Widget.RelativeLayout labelsLayout)
        {
            Toolkit.Log("CustomCircles");

            float scaledDensity = Resources.DisplayMetrics.ScaledDensity;

            this.prevValues = prevValues;
            this.values = values;

            circlesRadius = radius;
            rotationAngle = initialRotation;
            circlePositionYOffset = positionYOffset;

            this.labelsLayout = labelsLayout;
  
            // Other properties
            strokeWidth = 0.5f * scaledDensity;
            fillColor = Color.Blue;
            borderColor = Color.White;

            // The border stroke is centered on circlesRadius, so half of it lies inside the
            // circle; at density 2, strokeWidth is 1 and the fill radius is circlesRadius - 0.5.
            innerCircleRadius = circlesRadius - strokeWidth / 2;
            firstRun = true;
            updateRequested = false;

            Invalidate();
        }

        public void Update(List<float> prevValues, List<float> nextValues)
        {
            // Equal lists leave the current drawing and animations alone. The comparison runs over
            // prevValues' length, so both lists are expected to have the same count.
            if (!ListsEqual(prevValues, nextValues))
            {
                this.prevValues = prevValues;
                this.values = nextValues;

                updateRequested = true;
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            if (firstRun || updateRequested)
            {
                // Copies are taken so later changes to the caller's lists do not alter what is
                // animated and drawn.
                prevValues = new List<float>(prevValues);
                values = new List<float>(values);

                loadingLines = new Toolkit.HiddenReference<List<Path>>();
                loadingLines.Value = new List<Path>();

                circleCenters = new Toolkit.HiddenReference<List<PointF>>();
                circleCenters.Value = new List<PointF>();

                // Space between circles
                circlesSpace = (Width - (circlesRadius * 2) * values.Count) / (values.Count + 1) * 0.8f;
                // With Width 700, radius 40 and 7 values: (700 - 560) / 8 * 0.8 = 14 spacing; the
                // row spans 560 + 6 * 14 = 644, leaving a left margin of (700 - 644) / 2 = 28.
                leftMargin = (Width - (values.Count * (circlesRadius * 2) + ((values.Count - 1) * circlesSpace))) / 2;

                GenerateCircleCenters();
                // Labels are built on the first run only; later updates keep the existing
                // TextViews.
                if (!updateRequested || firstRun) GenerateLabels();

                // A set still running from an earlier update is cancelled so its animators stop
                // writing the old levels into the new paths.
                if (animatorSet != null) animatorSet.Cancel();
                animatorSet = new Android.Animation.AnimatorSet();
                circlesAnimators = new Toolkit.HiddenReference<List<Animator>>();
                circlesAnimators.Value = new List<Animator>();
                for (int i = 0; i < values.Count; i++)
                {
                    circlesAnimators.Value.Add(AnimateCircle(prevValues[i], values[i], i));
                }

                animatorSet.PlayTogether(circlesAnimators.Value);
                // Fills appear only when the animators' first update callbacks have created the
                // paths.
                animatorSet.Start();

                firstRun = false;
                updateRequested = false;
            }

            float scaledDensity = Resources.DisplayMetrics.ScaledDensity;

            Paint borderPaint = new Paint();
            Paint fillPaint = new Paint();

            borderPaint.SetStyle(Paint.Style.Stroke);
            borderPaint.StrokeWidth = strokeWidth;
            borderPaint.StrokeCap = Paint.Cap.Round;
            borderPaint.AntiAlias = true;
            borderPaint.Color = borderColor;

            fillPaint.SetStyle(Paint.Style.Fill);
            fillPaint.StrokeWidth = strokeWidth;
            fillPaint.StrokeCap = Paint.Cap.Round;
            fillPaint.AntiAlias = true;
            fillPaint.Color = fillColor;

            canvas.DrawColor(Android.Graphics.Color.Black);

            // Draw the fill line (avoiding the initialization stages)
            for (int i = 0; i < values.Count; i++)
            {
                // Skips circles whose animator has not yet produced a path.
                if (i < loadingLines.Value.Count)
                {
                    // The hue comes from the target value, not the animated one: 0 gives hue 0 and
                    // 1 gives 0.4 * 255 = 102. During the animation, the colour is already the
                    // final one.
                    fillPaint.Color = Android.Graphics.Color.HSVToColor(new float[] { (float)(0.4f * values[i] * 255), 255, 1 });
                    canvas.DrawPath(loadingLines.Value[i], fillPaint);

                    // Keyed to the target value, so the check mark shows while the fill is still
                    // rising.
                    if (values[i] >= 1)
                    {
                        DrawCheckMark(canvas, i);
                    }
                }
            }

            // Draw the border circles
            for (int i = 0; i < values.Count; i++)
            {
                // Highlight the current day
                if (i == ((int)DateTime.Now.DayOfWeek - (int)CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek + 7) % 7)
                {
                    // The index is today's offset from the culture's first day, matching the label
                    // order. Wednesday (3) with a Monday (1) start gives (3 - 1 + 7) % 7 = 2, the
                    // third circle; adding 7 keeps the result non-negative.
                    borderPaint.StrokeWidth = 2.0f * scaledDensity;
                }
                else
                {
                    borderPaint.StrokeWidth = strokeWidth;
                }

                // Borders are drawn after the fills so the outline stays on top.
                canvas.DrawCircle(circleCenters.Value[i].X, circleCenters.Value[i].Y, circlesRadius, borderPaint);
            }
        }

        /// <summary>
        /// Returns true for an empty list1, and compares only as many items as list1 holds.
        /// </summary>
        bool ListsEqual(List<float> list1, List<float> list2)
        {
            for (int i = 0; i < list1.Count; i++)
            {
                if (list1[i] != list2[i]) return false;
            }
            return true;
        }

        void GenerateCircleCenters()
        {
            // Clearing stops repeated calls, from GenerateLabels and RefreshView, from adding
            // duplicate centers. The list itself must already exist, since it is created in
            // OnDraw.
            if (circleCenters != null) circleCenters.Value.Clear();

            for (int i = 0; i < values.Count; i++)
            {
                // Continuing the example above, centers fall at 68, 162, ... up to 632, so the
                // last circle ends at 672 = 700 - 28.
                float x = leftMargin + circlesRadius + (circlesSpace + circlesRadius * 2) * i;
                // Height / 2 is integer division, so an odd height rounds down.
                float y = Height / 2 + circlePositionYOffset;

                circleCenters.Value.Add(new PointF(x, y));
            }
        }

        void CalculateLoadingLine(int index, double value)
        {
            float baseAngle = CalculateBaseAngle(value, index);

            // The arc ends at startAngle + sweepAngle = baseAngle whatever the rotation, so
            // rotationAngle only moves the start. At value 0.5, baseAngle is about 0, so the arc
            // runs from 180 (left) with sweep -180 through 90 (bottom) to 0 (right): the lower
            // half.
            float startAngle = 180 - baseAngle - rotationAngle;
            float sweepAngle = 2 * baseAngle - 180 + rotationAngle;

            // A new path is appended when index equals the current count.
            if (index >= loadingLines.Value.Count) loadingLines.Value.Add(new Path());       
            // Only positive values rebuild the arc; otherwise the path keeps its current contents.
            if (value > 0)
            {
                loadingLines.Value[index].Rewind();
                loadingLines.Value[index].AddArc(new RectF(circleCenters.Value[index].X - innerCircleRadius,
                                             circleCenters.Value[index].Y - innerCircleRadius,
                                             circleCenters.Value[index].X + innerCircleRadius,
                                             circleCenters.Value[index].Y + innerCircleRadius), startAngle, sweepAngle);
                // Close joins the arc ends with a straight chord, so filling gives the segment
                // below the level.
                loadingLines.Value[index].Close();
            }
        }

        float CalculateBaseAngle(double yValue, int index)
        {
            // The fill level is measured up from the bottom of the inner circle: value 0 gives cy
            // + R - 0.1, value 0.5 gives cy + 0.1, and value 1 gives cy - R + 0.1.
            float y = (float)(circleCenters.Value[index].Y + innerCircleRadius - Math.Abs(2 * innerCircleRadius * yValue - 0.1));
            // This is the left point where the horizontal level line meets the inner circle.
            float x = circleCenters.Value[index].X - (float)Math.Sqrt(Math.Pow(innerCircleRadius, 2) - Math.Pow((y - circleCenters.Value[index].Y), 2));
            // x - cx is never positive, so levels above the center give negative angles,
            // approaching -90 near full. That makes startAngle 270 and the sweep -360, a full
            // circle. Near empty the angle approaches +90, for a zero sweep.
            float angle = (float)Math.Atan(((circleCenters.Value[index].Y - y) / (x - circleCenters.Value[index].X)));

            return (float)(angle * (180.0 / Math.PI));
        }

        ValueAnimator AnimateCircle(float initialValue, float finalValue, int index)
        {
            ValueAnimator animator = ValueAnimator.OfFloat(initialValue, finalValue);
            animator.SetDuration(1500);
            animator.SetInterpolator(new DecelerateInterpolator());
            animator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                // Each update rebuilds only this circle's path at the interpolated level and
                // triggers another draw.
                this.CalculateLoadingLine(index, (double)e.Animation.AnimatedValue);
                this.Invalidate();
            };

            return animator;
        }

        /// <summary>
        /// Sets every circle to its final level at once, with no animation. GenerateLabels already
        /// recomputes the centers.
        /// </summary>
        public void RefreshView()
        {
            GenerateLabels();
            GenerateCircleCenters();

            if (loadingLines != null)
            {
                // With the list emptied, each call for i = 0, 1, ... appends exactly the path for
                // that index.
                loadingLines.Value.Clear();
                for (int i = 0; i < values.Count; i++)
                {
                    CalculateLoadingLine(i, values[i]);
                }
            }
        }

        void RefreshCircleTexts()
        {
            circleText = new List<string>();
            DayOfWeek firstDayOfWeek = CultureInfo.CurrentUICulture.DateTimeFormat.FirstDayOfWeek;
            for (int i = 0; i < 7; i++)
            {
                int currentIndex = ((int)firstDayOfWeek + i) % 7;
                // currentIndex wraps past Saturday, so a Monday start yields Monday through
                // Sunday.
                circleText.Add(CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[currentIndex].Substring(0, 3).ToUpper());
            }
        }

        public void EndAnimations()
        {
            if (animatorSet != null && animatorSet.IsRunning)
            {
                // End moves every animator to its final value, so the paths show the target
                // levels.
                animatorSet.End();
            }
        }

        void DrawCheckMark(Canvas canvas, int circleIndex)
        {
            float scaledDensity = customCirclesContext.Resources.DisplayMetrics.ScaledDensity;

            Paint checkPaint = new Paint();
            checkPaint.SetStyle(Paint.Style.Stroke);
            checkPaint.StrokeWidth = 1 * scaledDensity;
            checkPaint.StrokeCap = Paint.Cap.Round;
            checkPaint.AntiAlias = true;

            // Start checkmark, middle checkmark, and end checkmark points
            PointF checkPoint1 = new PointF(circleCenters.Value[circleIndex].X - innerCircleRadius * 0.5f, circleCenters.Value[circleIndex].Y);
            // With inner radius R, the stroke goes from (-0.5R, 0) down to (0, +0.5R) and then up
            // to (+0.6R, -0.3R), relative to the center.
            PointF checkPoint2 = new PointF(circleCenters.Value[circleIndex].X, circleCenters.Value[circleIndex].Y + innerCircleRadius * 0.5f);
            PointF checkPoint3 = new PointF(circleCenters.Value[circleIndex].X + innerCircleRadius * 0.6f, circleCenters.Value[circleIndex].Y - innerCircleRadius * 0.3f);
            canvas.DrawLine(checkPoint1.X, checkPoint1.Y, checkPoint2.X, checkPoint2.Y, checkPaint);
            canvas.DrawLine(checkPoint2.X, checkPoint2.Y, checkPoint3.X, checkPoint3.Y, checkPaint);
        }

        /// <summary>
        /// Rebuilds every label from scratch. circleText always has seven entries, so values.Count
        /// must not exceed seven.
        /// </summary>
        void GenerateLabels()
        {
            GenerateCircleCenters();
            RefreshCircleTexts();
            labelsLayout.RemoveAllViews();

            for (int index = 0; index < values.Count; index++)
            {
                // The label is as wide as the circle's diameter; -2 is Android's WRAP_CONTENT for
                // the height.
                Android.Widget.RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams((int)circlesRadius * 2, -2);
                // Puts the label's left edge at the circle's left edge, in labelsLayout
                // coordinates.
                layoutParams.LeftMargin = (int)(circleCenters.Value[index].X - circlesRadius * 1.0f);

                TextView circleLabel = new TextView(customCirclesContext);
                circleLabel.LayoutParameters = layoutParams;
                // The negative top padding pulls the text slightly upward.
                circleLabel.SetPadding(0, (int)(-3 * customCirclesContext.Resources.DisplayMetrics.ScaledDensity), 0, 2);
                circleLabel.Typeface = Toolkit.AvenirMediumFont(customCirclesContext);
                circleLabel.Text = circleText[index];
                circleLabel.SetTextColor(Color.Gray);
                circleLabel.SetTextSize(ComplexUnitType.Sp, 12);
                circleLabel.Gravity = GravityFlags.Center;

                labelsLayout.AddView(circleLabel);
            }
        }
    }
}
