/*
 * Draws a step-count gauge: a dark track arc with a red-to-green gradient arc over it, plus a
 * count label and an icon placed in the parent layout. The constructors only store the context,
 * and Initialize must run before Update or drawing, since it stores the parent and creates the
 * label, the icon, the cropped icon bitmap and the animator set. Update records the previous and
 * new counts, and CalculateAnimationValues derives the track colour and the start and end angles.
 * Two animators then run together: one sweeps currentAngle and invalidates the view, the other
 * counts the label up. OnDraw adds the label and icon once, then paints both arcs.
 */
using System;
using System.Collections.Generic;

using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace ActivityTracker
{
    namespace Interface {

        [Register("ActivityTracker.Interface.CustomWheel")]
        class CustomWheel : View
        {

            Context customWheelContext;
            Toolkit.HiddenReference<CustomWheelLayout> parent;
            float screenAr = 0;

            Toolkit.HiddenReference<Android.Widget.TextView> labelStepsValue;
            Toolkit.HiddenReference<Android.Widget.ImageView> stepsIcon;
            Toolkit.HiddenReference<Android.Graphics.Bitmap> stepsIconBitmap;
            float fontSizeSteps = 45;
            float fontSizeStepsTitle = 20;
            float scale;
            float iconSize;

            private int steps = 0;
            int stepsPrev = 0;
            int dailyTarget = 0;
            bool firstRun = true;

            public CustomWheel(Context context) : base(context)
            {
                this.init(context);
            }

            public CustomWheel(Context context, IAttributeSet attrs) : base(context, attrs)
            {
                this.init(context);
            }

            public CustomWheel(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
            {
                this.init(context);
            }

            /// <summary>
            /// Every constructor calls this. It only keeps the context, which later methods read
            /// for resources and for creating views.
            /// </summary>
            public void init(Context ctx)
            {
                customWheelContext = ctx;
            }

            public void Initialize(int steps, int targetDailySteps, CustomWheelLayout parent)
            {
                this.steps = steps;
                this.dailyTarget = targetDailySteps;

                this.parent = new Toolkit.HiddenReference<CustomWheelLayout>();
                this.parent.Value = parent;
                screenAr = (float)customWheelContext.Resources.DisplayMetrics.WidthPixels / (float)customWheelContext.Resources.DisplayMetrics.HeightPixels;
                // Resetting firstRun makes the next OnDraw place the label and icon again.
                // Existing label and icon views are reused, and OnDraw skips adding one that is
                // already in the parent.
                firstRun = true;

                animationDuration = 750;
                if(labelStepsValue == null)
                {
                    labelStepsValue = new Toolkit.HiddenReference<TextView>();
                    labelStepsValue.Value = new TextView(customWheelContext);
                }

                if (stepsIcon == null)
                {
                    stepsIcon = new Toolkit.HiddenReference<ImageView>();
                    this.stepsIcon.Value = new ImageView(customWheelContext);
                }

                var bitmapOpts = new BitmapFactory.Options { InScaled = false };
                // Scale is the rounded text density, used for the icon margin in OnDraw.
                // Math.Round rounds halves to even, so 2.5 becomes 2.
                scale = (float)Math.Round(customWheelContext.Resources.DisplayMetrics.ScaledDensity);
                // The icon is 35 units times the rounded density. For example, density 2.625
                // rounds to 3, giving 105 pixels.
                iconSize = 35 * (float)Math.Round(customWheelContext.Resources.DisplayMetrics.Density);
                var fullBMP = Toolkit.GetIconsMainBitmap(customWheelContext, bitmapOpts, false);
                this.stepsIconBitmap = new Toolkit.HiddenReference<Bitmap>();
                // The icon is the top-left iconSize square of the shared icon bitmap. The options
                // ask for no density scaling, so that square is measured in the bitmap's own
                // pixels.
                this.stepsIconBitmap.Value = Bitmap.CreateBitmap(fullBMP, 0, 0, (int)iconSize, (int)iconSize);

                // Update cancels this set before replacing it, so one must exist from the start.
                animatorSet = new AnimatorSet();
                this.wheelAnimators = new Toolkit.HiddenReference<List<Animator>>();
                this.wheelAnimators.Value = new List<Animator>();
            }

            public void Update(int steps, int targetDailySteps)
            {
                // Repeated identical readings are skipped, but a count of 0 is always processed.
                // So a zero reading after Initialize still computes the colours and angles and
                // animates the empty wheel.
                if (this.steps == steps && this.steps != 0 && dailyTarget == targetDailySteps)
                    return;

                // The old count is kept so the counter animates from the last shown value, for
                // example from 1200 to 1500.
                this.stepsPrev = this.steps;
                this.steps = steps;
                this.dailyTarget = targetDailySteps;

                CalculateAnimationValues();
                // A fresh set and list are built on every update, after the running set is
                // cancelled. Initialize must have run first, because animatorSet and
                // wheelAnimators are created there.
                animatorSet.Cancel();
                animatorSet = new AnimatorSet();
                wheelAnimators.Value = new List<Animator>();
                // The wheel sweep lasts 750 ms with ease-in-out and the counter 500 ms with
                // ease-out. PlayTogether starts both at once.
                this.wheelAnimators.Value.Add(AnimateWheel());
                this.wheelAnimators.Value.Add(AnimateCounter(stepsPrev, steps));
                animatorSet.PlayTogether(this.wheelAnimators.Value);
                animatorSet.Start();
            }

            /// <summary>
            /// These values are set by CalculateAnimationValues and read by OnDraw and the
            /// animators. currentAngle also changes on every frame of the wheel animation.
            /// </summary>
            float factor;
            float hueValue;
            float brightnessFactor;
            float strokeWidth;
            Color backgroundCircleColor;
            int animationDuration;
            /// <summary>
            /// This is the fraction of a full circle the fill may cover: (int)(360 * 0.87) = 313
            /// degrees, the same sweep as the background track drawn in OnDraw.
            /// </summary>
            const float maxArcLength = .87f;
            float arcLength;
            float currentAngle;
            float endAngle;
            AnimatorSet animatorSet;
            Toolkit.HiddenReference<List<Animator>> wheelAnimators;

            void CalculateAnimationValues()
            {
                // This is float division, so a target of 0 with positive steps gives infinity.
                // That takes the over-goal hue and is clamped to the full track below.
                factor = (float)steps / dailyTarget;
                // The hue in degrees grows from 0 at no steps to about 85 at the goal, and stays
                // 85 beyond it. For example, a factor of 0.5 gives 42.5.
                hueValue = factor > 1 ? 85 : 0.33333334f * factor * 255;
                brightnessFactor = .2f;
                // The stroke is 12 scaled units wide, for example 24 pixels at scaled density 2.
                strokeWidth = 12 * customWheelContext.Resources.DisplayMetrics.ScaledDensity;

                // The low value of 0.2 makes the unfilled track a dark shade of the progress hue.
                backgroundCircleColor = Color.HSVToColor(new float[] { hueValue, 255, brightnessFactor });

                currentAngle = 0;
                // This must run before arcLength is overwritten, because it resumes the sweep from
                // the previous fill. For example, a prior arcLength of 0.435 starts at 156
                // degrees. With no previous steps the sweep starts from 0.
                if (stepsPrev > 0)
                    currentAngle = (int)(360 * arcLength);

                // The ratio is scaled to the track, then the result is clamped to 0..0.87. For
                // example, a factor of 0.5 gives 0.435, so the end angle is (int)(360 * 0.435) =
                // 156 degrees, and the goal fills the whole track.
                arcLength = factor * maxArcLength;

                if (arcLength > maxArcLength)
                {
                    arcLength = maxArcLength;
                }
                else if (arcLength < 0)
                {
                    arcLength = 0;
                }

                // The angle is truncated to whole degrees, so the largest end angle is 313.
                endAngle = (int)(360 * arcLength);
            }

            protected override void OnDraw(Canvas canvas)
            {
                base.OnDraw(canvas);

                if (firstRun)
                {
                    // The check keeps the label from being added twice when Initialize ran again
                    // on a view already in the parent. Adding a view that already has a parent
                    // throws on Android.
                    if (parent.Value.IndexOfChild(labelStepsValue.Value) == -1)
                    {
                        fontSizeSteps = 45;
                        fontSizeStepsTitle = 24;
                        RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                        layoutParams.AddRule(LayoutRules.CenterHorizontal);
                        // Placement waits for the first draw because the margins use Height. The
                        // label's top sits one text size above the centre, for example Height 600
                        // at scaled density 2 gives 300 - 90 = 210.
                        layoutParams.TopMargin = (int)(Height / 2 - (fontSizeSteps * customWheelContext.Resources.DisplayMetrics.ScaledDensity));
                        labelStepsValue.Value.LayoutParameters = layoutParams;
                        labelStepsValue.Value.Typeface = Toolkit.AvenirDemiBoldFont(customWheelContext);
                        labelStepsValue.Value.SetTextSize(ComplexUnitType.Sp, fontSizeSteps);
                        labelStepsValue.Value.SetTextColor(Color.White);

                        layoutParams = new RelativeLayout.LayoutParams((int)iconSize, (int)iconSize);
                        layoutParams.AddRule(LayoutRules.CenterHorizontal);
                        // The icon sits below the centre by the title size times scale, for
                        // example 300 + 24 * 2 = 348.
                        layoutParams.TopMargin = (int)(Height / 2 + fontSizeStepsTitle * scale);
                        stepsIcon.Value.LayoutParameters = layoutParams;
                        stepsIcon.Value.SetImageBitmap(stepsIconBitmap.Value);
                        parent.Value.AddView(labelStepsValue.Value);
                        parent.Value.AddView(stepsIcon.Value);
                    }
                    // This is cleared even when the views were already present, so the block runs
                    // once per Initialize.
                    this.firstRun = false;
                }

                Paint bgPaint = new Paint();
                Paint fgPaint = new Paint();

                bgPaint.SetStyle(Paint.Style.Stroke);
                bgPaint.StrokeWidth = this.strokeWidth;
                bgPaint.StrokeCap = Paint.Cap.Round;
                bgPaint.AntiAlias = true;
                bgPaint.Color = this.backgroundCircleColor;

                fgPaint.SetStyle(Paint.Style.Stroke);
                fgPaint.StrokeWidth = this.strokeWidth;
                fgPaint.StrokeCap = Paint.Cap.Round;
                fgPaint.AntiAlias = true;

                // The colours sweep around the view centre, from red to yellow at 45 percent of
                // the turn and then to green.
                SweepGradient sweepGradient = new SweepGradient(Width / 2, Height / 2, new int[] { (int)Color.Red, (int)Color.Yellow, (int)Color.Green }, new float[] { 0, .45f, 1 });

                Matrix matrix = new Matrix();
                // Rotating by -253, the same as 107 degrees clockwise, moves the gradient's seam
                // from 3 o'clock to just before the arc start at 115 degrees. The fill therefore
                // begins red and turns green towards its end.
                matrix.SetRotate(-253, Width / 2, Height / 2);
                sweepGradient.SetLocalMatrix(matrix);
                fgPaint.SetShader(sweepGradient);

                // The stroke is centred on the oval, so insetting by half the stroke keeps it
                // inside the view. A start of -245 equals 115 degrees clockwise from 3 o'clock,
                // and a 313 degree sweep ends at 68, leaving a 47 degree gap at the bottom.
                canvas.DrawArc(
                    this.strokeWidth / 2,
                    this.strokeWidth / 2,
                    this.Width - this.strokeWidth / 2,
                    this.Height - this.strokeWidth / 2,
                    -245,
                    313,
                    false,
                    bgPaint);

                // The gradient arc uses the same bounds and start, with a sweep of currentAngle,
                // which the wheel animator moves between 0 and 313.
                canvas.DrawArc(
                    this.strokeWidth / 2,
                    this.strokeWidth / 2,
                    this.Width - this.strokeWidth / 2,
                    this.Height - this.strokeWidth / 2,
                    -245,
                    this.currentAngle,
                    false,
                    fgPaint);

            }

            private ValueAnimator AnimateWheel()
            {
                // This reads currentAngle and endAngle, so CalculateAnimationValues must run
                // first. Each frame stores the new angle, and Invalidate makes OnDraw repaint with
                // it.
                ValueAnimator animator = ValueAnimator.OfFloat(currentAngle, endAngle);
                animator.SetDuration(animationDuration);
                animator.SetInterpolator(new AccelerateDecelerateInterpolator());

                animator.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs e) {
                    this.currentAngle = (float)e.Animation.AnimatedValue;
                    Invalidate();
                };

                return animator;
            }

            private ValueAnimator AnimateCounter(int initialValue, int finalValue)
            {
                ValueAnimator animator = ValueAnimator.OfFloat(initialValue, finalValue);
                animator.SetDuration(500);
                animator.SetInterpolator(new DecelerateInterpolator());

                animator.Update += delegate (object sender, ValueAnimator.AnimatorUpdateEventArgs e) {
                    try
                    {
                        // Each frame formats the animated count for the region and writes it into
                        // the label.
                        labelStepsValue.Value.Text = Toolkit.FormatNumberByRegion(customWheelContext, (int)e.Animation.AnimatedValue, 0);
                    }
                    catch(Exception exc)
                    {
                        // On failure the error is logged, and the label view is rebuilt with the
                        // same text through GenerateLabel.
                        Toolkit.Log(string.Format("CustomWheel.AnimateCounter. Exception raised: {0}", exc));
                        GenerateLabel(Toolkit.FormatNumberByRegion(customWheelContext, (int)e.Animation.AnimatedValue, 0));
                    }
                };

                return animator;
            }

            void GenerateLabel(string text = "")
            {
                // This removes the current label from the parent and builds a replacement with the
                // same placement and style that OnDraw uses. It stores the new view in
                // labelStepsValue so later frames write into it.
                parent.Value.RemoveView(labelStepsValue.Value);
                RelativeLayout.LayoutParams layoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
                layoutParams.AddRule(LayoutRules.CenterHorizontal);
                layoutParams.TopMargin = (int)(Height / 2 - (fontSizeSteps * customWheelContext.Resources.DisplayMetrics.ScaledDensity));
                labelStepsValue.Value = new TextView(customWheelContext);
                labelStepsValue.Value.LayoutParameters = layoutParams;
                labelStepsValue.Value.Typeface = Toolkit.AvenirDemiBoldFont(customWheelContext);
                labelStepsValue.Value.SetTextSize(ComplexUnitType.Sp, fontSizeSteps);
                labelStepsValue.Value.SetTextColor(Color.White);
                labelStepsValue.Value.Text = text;
                parent.Value.AddView(labelStepsValue.Value);
            }
        }
    }
}
