/*
 * Draws a horizontally scrolling bar chart of castles: one rounded bar per data value, with a
 * label above each bar and text beneath it. Initialize must run before the view is measured or
 * drawn, because it stores the data and computes the bar width, spacer, label height and corner
 * radius from the screen width. Initialize also scales the most recent renderedCastles values
 * against their maximum. OnDraw draws only those last renderedCastles entries. The first draw can
 * grow the bars from the baseline through an AnimatorSet whose update handlers change the shared
 * RectF list. Callers convert taps to bar indexes, or indexes to x positions, with indexes counted
 * from the right-hand (newest) end.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Content;
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

using ActivityTracker.Engine;
using Android.Text;

namespace ActivityTracker.Interface
{
    [Register("ActivityTracker.Engine.CustomCastles")]
    public class CustomCastles : View
    {
        // Context
        Context castleContext;

        // Constructor Args
        DisplayMetrics screenSize;

        // Internal Vars
        List<float> castleDataValues;
        /// <summary>
        /// Holds the raw input values. castleDataValues holds the scaled copy, where a value of 1
        /// means a full-height bar.
        /// </summary>
        List<float> castleDataValuesOrig;

        List<string> castleDataSteps;
        List<string> castleDataDistance;
        List<string> castleDataCalories;

        List<string> castleDataBottomText;

        float castleDimWidth;
        float castleDimSpacer;
        float castleCornerRadius;

        /// <summary>
        /// 1 shows steps, 2 distance, anything else calories.
        /// </summary>
        int castleLabelTopType = 1;
        /// <summary>
        /// Height in pixels of the label band above the bars. The band below, for the bottom text,
        /// has the same height.
        /// </summary>
        int castleLabelHeight;
    
        /// <summary>
        /// True until the first DrawCastleBars finishes; the grow animation is only set up during
        /// that pass.
        /// </summary>
        bool initialLoad = true;

        AnimatorSet animatorSet;
        // @ATTENTION: to make sure GC doesn't destroy these during the animations.
        Toolkit.HiddenReference<List<ObjectAnimator>> castleAnimators;
        // All displayed castle rectangles
        Toolkit.HiddenReference<List<RectF>> viewCastles;

        int visibleCastles = 7;
        /// <summary>
        /// The maximum number of trailing data entries that are measured, normalized and drawn.
        /// </summary>
        int renderedCastles = 30;
        int castleType;

        bool hasGoalGuideline;
        float goalValue;
        float maxDataValue;

        bool doAnimation = true;

        public int RenderedCastles 
        {
            get { return renderedCastles; }  
        }

        /// <summary>
        /// -1 means no lighter separator slots are drawn.
        /// </summary>
        int separatorInterval = -1;
        int separatorOffset = -1;

        public CustomCastles(Context context) : base(context)
        {
            init(context);
        }

        public CustomCastles(Context context, IAttributeSet attrs) : base(context, attrs )
        {
            init(context);
        }

        public CustomCastles(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            init(context);
        }

        void init(Context ctx)
        {
            castleContext = ctx; 
        }

        /// <summary>
        /// The list constructor copies castleDataValues, so scaling in NormalizeValues does not
        /// touch the caller's list. The text lists are kept by reference and are indexed in step
        /// with the values.
        /// </summary>
        public void Initialize(DisplayMetrics screenSize, List<float> castleDataValues, List<string> castleDataSteps, List<string> castleDataDistance, List<string> castleDataCalories, List<string> castleDataBottomText, int castleType, int visibleCastles, float goalValue, bool hasGoalGuideline, int separatorInterval, int separatorOffset, int renderedCastles = 30, bool doAnimate = true)
        {
            Toolkit.Log("CustomCastles Init");

            this.screenSize = screenSize;

            this.castleDataValues = new List<float>(castleDataValues);
            this.castleDataSteps = castleDataSteps;
            this.castleDataDistance = castleDataDistance;
            this.castleDataCalories = castleDataCalories;
            this.castleDataBottomText = castleDataBottomText;
            this.castleType = castleType;
            this.visibleCastles = visibleCastles;
            this.goalValue = goalValue;
            this.hasGoalGuideline = hasGoalGuideline;
            this.separatorInterval = separatorInterval;
            this.separatorOffset = separatorOffset;

            castleDataValuesOrig = new List<float>(castleDataValues);

            this.renderedCastles = renderedCastles;
            doAnimation = doAnimate;

            // The spacer is a fixed fraction of the screen width, and the bar width is chosen so
            // that visibleCastles bars and their gaps fill the screen exactly. On a 1080 px screen
            // with 7 visible: spacer 28.8 and width (1080 - 6*28.8)/7 = 129.6.
            castleDimSpacer = screenSize.WidthPixels / 37.5f;
            castleDimWidth = (screenSize.WidthPixels - (visibleCastles - 1) * castleDimSpacer) / visibleCastles;
            Toolkit.Log(String.Format("CustomCastles.ScrollWidth: {0}", Width));
            Toolkit.Log(String.Format("castleDimSpacer: {0}", castleDimSpacer));

            castleLabelTopType = 1;
            // With a ScaledDensity of 3 this gives 54 px per label band.
            castleLabelHeight = (int)( 18 * screenSize.ScaledDensity );
            viewCastles = new Toolkit.HiddenReference<List<RectF>>();
            viewCastles.Value = new List<RectF>();

            animatorSet = new AnimatorSet();
            castleAnimators = new Toolkit.HiddenReference<List<ObjectAnimator>>();
            castleAnimators.Value = new List<ObjectAnimator>();
            
            // Must run after castleDataValuesOrig and renderedCastles are set, because it reads
            // both.
            NormalizeValues();
            
            castleCornerRadius = screenSize.WidthPixels / 46.9565f;
            Toolkit.Log(String.Format("castleCornerRadius: {0}", castleCornerRadius));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int castleCount = castleDataValues.Count();
            if (castleCount > renderedCastles)
            {
                castleCount = renderedCastles;
            }
            // The width covers every rendered bar and the gaps between them, with no trailing gap.
            // With 30 bars of 129.6 and spacer 28.8: 30*158.4 - 28.8 = 4723 px.
            SetMeasuredDimension((int)(castleCount * (castleDimWidth + castleDimSpacer) - castleDimSpacer), heightMeasureSpec);
        }

        protected override void OnDraw(Canvas canvas)
        {
            int startingIndex = 0;
            // Skips older entries so that only the last renderedCastles values are drawn. For
            // example, 40 values with 30 rendered start at index 10.
            if (renderedCastles < castleDataValues.Count())
            {
                startingIndex = castleDataValues.Count() - renderedCastles;
            }

            // The running animators update the existing RectF objects, so the list is rebuilt only
            // when no animation is using it.
            if (!AnimationsRunning())
            {
                viewCastles.Value = new List<RectF>();
            }
                
            DrawCastleBars(canvas, startingIndex);
        }

        public void UpdateTopLabelType(int type)
        {
            int startingIndex = 0;
            castleLabelTopType = type;

            if (renderedCastles < castleDataValues.Count)
            {
                startingIndex = castleDataValues.Count() - renderedCastles;
            }

            Invalidate();
        }

        string GetTopLabelText(int index)
        {
            // Top label type 1 selects steps, 2 selects distance; every other value falls through
            // to calories.
            if (castleLabelTopType == 1)
            {
                return castleDataSteps[index];
            }

            if (castleLabelTopType == 2)
            {
                return castleDataDistance[index];
            }

            return castleDataCalories[index];
        }

        /// <summary>
        /// Counts from the right edge, so index 0 is the newest bar. Each slot is one bar plus one
        /// spacer wide, and the remainder is dropped. For a slot of 158.4, a tap 123 px from the
        /// right edge gives index 0.
        /// </summary>
        public int GetCastleIdex(float tapPosX)
        {
            float castleTotalWidthSpacer = castleDimWidth + castleDimSpacer;
            float xPos = Width - tapPosX;

            int maxAllowedWidth = Width;
            // With fewer bars than a screenful they sit from the left, so the right edge is taken
            // as the screen width minus the empty slots. With 1080 px, 7 visible and 3 bars, the
            // edge is at 446.4, and a tap at x=400 gives index 0.
            if (castleDataSteps.Count < visibleCastles)
            {
                maxAllowedWidth = castleContext.Resources.DisplayMetrics.WidthPixels;
                xPos = maxAllowedWidth - (visibleCastles - castleDataSteps.Count) * castleTotalWidthSpacer - tapPosX;
            }

            float extra = xPos % castleTotalWidthSpacer;
            int castleIndex = (int)Math.Round((xPos - extra) / castleTotalWidthSpacer);

            return castleIndex;
        }

        public int GetCastleXPos(int castleIndex)
        {
            int maxAllowedWidth = Width;

            float castleTotalWidthSpacer = castleDimWidth + castleDimSpacer;
            // Gives the left edge of the bar at this right-counted index. With Width 4723 and
            // index 0: 4723 - 158.4 + 28.8 ≈ 4593.
            int xPos = (int)Math.Round(maxAllowedWidth - (castleIndex + 1) * castleTotalWidthSpacer + castleDimSpacer);

            // Returns 0 when all bars fit on one screen, or when the index is within the last
            // visibleCastles bars.
            if (castleDataSteps.Count < visibleCastles || castleIndex < visibleCastles)
            {
                xPos = 0;
            }

            return xPos;
        }


        public bool AnimationsRunning()
        {
            if (animatorSet == null)
            {
                return false;
            }
            // IsRunning may throw on this object; the exception is logged and treated as not
            // running.
            try
            {
                return animatorSet.IsRunning;
            }
            catch (Exception e)
            {
                Toolkit.Log(String.Format("CustomCastles. animatorSet object was garbage collected. Exception message: {0}", e));
                return false;
            }
        }

        void NormalizeValues()
        {
            // Uses the same trailing window as OnDraw, so the maximum comes only from the bars
            // that will be drawn.
            int startingIndex = renderedCastles < castleDataValues.Count ? Math.Max(castleDataValues.Count - renderedCastles, 0) : 0;
            float renderedCastlesCount = renderedCastles < castleDataValues.Count ? Math.Min(renderedCastles, castleDataValuesOrig.Count) : castleDataValuesOrig.Count;

            maxDataValue = 0;
            for (int i = startingIndex; i < startingIndex + renderedCastlesCount; i++)
            {
                if (castleDataValuesOrig[i] > maxDataValue)
                {
                    maxDataValue = castleDataValuesOrig[i];
                }
            }

            // Values of zero or below keep their copied raw value and are not divided. For raw
            // values [2, 4, 0] the result is [0.5, 1, 0].
            for (int i = startingIndex; i < startingIndex + renderedCastlesCount; i++)
            {
                if (castleDataValuesOrig[i] > 0)
                {
                    castleDataValues[i] = castleDataValuesOrig[i] / maxDataValue;
                }
            }
        }

        void DrawCastleBars(Canvas canvas, int startingIndex)
        {
            // Leaves one label band above the bars and one below. Bars sit on the baseline, which
            // is one band above the bottom edge.
            float castleBottom = Height - 2 * castleLabelHeight;

            float castleLeft = 0 + PaddingLeft;
            float castleRight = castleLeft + castleDimWidth;
            float baseline = castleBottom + castleLabelHeight;

            Paint textPaint = new Paint();
            textPaint.SetStyle(Paint.Style.Fill);
            textPaint.AntiAlias = true;
            textPaint.Color = Color.White;

            textPaint.TextSize = 12 * screenSize.ScaledDensity;
            textPaint.SetTypeface(Toolkit.AvenirMediumFont(castleContext));


            float backgroundLeft = 0 + PaddingLeft;
            float backgroundTop = 0 + castleLabelHeight;


            float backgroundRight = backgroundLeft + castleDimWidth;
            float backgroundBottom = backgroundTop + castleBottom;

            Color placeholderColorDark = new Color(19, 19, 19);
            Color placeholderColorLight = new Color(38, 38, 38);

            bool noSeparator = separatorInterval == -1;

            int renderedCastlesCount = renderedCastles;
            if (renderedCastlesCount > castleDataValues.Count)
            {
                renderedCastlesCount = castleDataValues.Count;
            }

            // Sets the first lighter background slot relative to startingIndex; each later lighter
            // slot is separatorInterval further on. With 30 rendered, offset 2 and interval 7: 28
            // % 7 = 0, so slots 0, 7, 14, 21 and 28 are lighter.
            int lighterSlotOffset = (renderedCastlesCount - separatorOffset) % separatorInterval;

            for (int i = startingIndex; i < castleDataValues.Count; i++)
            {
                Paint bgCastlePainter = new Paint();
                if (i == startingIndex + lighterSlotOffset && !noSeparator)
                {
                    bgCastlePainter.Color = placeholderColorLight;
                    lighterSlotOffset += separatorInterval;
                }
                else
                {
                    bgCastlePainter.Color = placeholderColorDark;
                }
                bgCastlePainter.SetStyle(Paint.Style.Fill);
                bgCastlePainter.AntiAlias = true;

                RectF background = new RectF(backgroundLeft, backgroundTop, backgroundRight, backgroundBottom);
                // @ATTENTION: Sometimes throws an exception (notify devs. Or ignore, can't find the offending code)
                try
                {
                    canvas.DrawRoundRect(background, castleCornerRadius, castleCornerRadius, bgCastlePainter);
                }
                catch (Exception ex)
                {
                    Toolkit.Log(String.Format("CustomCastles exception: {0}", ex));
                }
                backgroundLeft = backgroundRight + castleDimSpacer;
                backgroundRight = backgroundLeft + castleDimWidth;
            }


            if (hasGoalGuideline)
            {
                float scaledDensity = castleContext.Resources.DisplayMetrics.ScaledDensity;

                Paint goalLinePaint = new Paint();
                goalLinePaint.Color = Color.Argb(64, 255, 255, 255);
                goalLinePaint.SetStyle(Paint.Style.Stroke);
                goalLinePaint.StrokeWidth = 5 * scaledDensity;
                goalLinePaint.AntiAlias = true;


                // Draws the line at the height a raw value of 1 would reach, since the scaled
                // values divide by maxDataValue. With castleBottom 200, label 18 and max 2, y =
                // 118. The Max keeps the line below the top label band.
                canvas.DrawLine(PaddingLeft, Math.Max(castleBottom - castleBottom * (1 / maxDataValue) + castleLabelHeight, castleLabelHeight + 2.5f * scaledDensity), Width, Math.Max(castleBottom - castleBottom * (1 / maxDataValue) + castleLabelHeight, castleLabelHeight + 2.5f * scaledDensity), goalLinePaint);
            }


            for (int i = startingIndex; i < castleDataValues.Count; i++)
            {
                // A scaled value of 1 puts the top at the label band and 0 at the baseline.
                float castleTop = castleBottom - (castleBottom * castleDataValues[i]) + castleLabelHeight;
                // Raw values are capped at 1 and mapped through InterpolateColor, so the hue goes
                // from red at 0 toward green at 1. Castle type 2 replaces this with two blues that
                // alternate by index.
                Color barColor = InterpolateColor(Color.Red, Color.Green, castleDataValuesOrig[i] >= 1 ? 1 : castleDataValuesOrig[i]);
                if (castleType == 2)
                {
                    barColor = i % 2 == 0 ? Toolkit.GetColorBlue1() : Toolkit.GetColorBlue2();
                }
                Paint barCastlePainter = new Paint();
                barCastlePainter.Color = barColor;
                barCastlePainter.SetStyle(Paint.Style.Fill);
                barCastlePainter.AntiAlias = true;

                // On the animated first draw, each rectangle starts flat near the baseline and
                // gets an animator that moves its top to castleTop.
                if (initialLoad && doAnimation)
                {
                    viewCastles.Value.Add(new RectF(castleLeft, castleBottom, castleRight, baseline));
                    castleAnimators.Value.Add(CreateAnimator(i - startingIndex, castleTop));
                }
                else
                {
                    viewCastles.Value.Add(new RectF(castleLeft, castleTop, castleRight, baseline));
                }

                string topText = GetTopLabelText(i);
                Rect textBounds = new Rect();
                int labelOffset = 0;
                barCastlePainter.GetTextBounds(topText, 0, topText.Length, textBounds);
                // Centres the text in the bar width. The bounds are measured with the bar paint
                // and scaled by ScaledDensity, and 2 density units are added.
                labelOffset = (int)((castleDimWidth - textBounds.Width() * screenSize.ScaledDensity) / 2f) + (int)(2 * screenSize.ScaledDensity);

                canvas.DrawText(topText, castleLeft + labelOffset, castleLabelHeight - 6 * screenSize.ScaledDensity, textPaint);

                // @ATTENTION: Sometimes throws an exception (notify devs. Or ignore, can't find the offending code)
                try
                {
                    // The rectangle is found by its position in the drawn window, matching the
                    // order in which the rectangles were added.
                    canvas.DrawRoundRect(viewCastles.Value[i - startingIndex], castleCornerRadius, castleCornerRadius, barCastlePainter);
                }
                catch (Exception ex)
                {
                    Toolkit.Log(String.Format("CustomCastles exception: {0}", ex));
                }

                barCastlePainter.GetTextBounds(castleDataBottomText[i].ToString(), 0, castleDataBottomText[i].ToString().Length, textBounds);
                labelOffset = (int)((castleDimWidth - textBounds.Width() * screenSize.ScaledDensity) / 2f) + (int)(2 * screenSize.ScaledDensity);
                
                canvas.DrawText(castleDataBottomText[i].ToString(), castleLeft + labelOffset, Height, textPaint);

                castleLeft = castleRight + castleDimSpacer;
                castleRight = castleLeft + castleDimWidth;
            }


            // The animators start once and doAnimation is then cleared, so later redraws do not
            // restart them.
            if (doAnimation)
            {
                animatorSet.PlayTogether(new List<Animator>(castleAnimators.Value));
                animatorSet.Start();
                doAnimation = false;
            }


            initialLoad = false;
        }

        ObjectAnimator CreateAnimator(int index, float animationEndYAxis)
        {
            float castleBottom = Height - 2 * castleLabelHeight;
            // The holder passed to SetValues replaces the values given to OfFloat. The motion
            // takes effect only through the Update handler, which writes each animated value into
            // the rectangle's Top and redraws.
            PropertyValuesHolder holder = PropertyValuesHolder.OfFloat("Property_Y", castleBottom + castleLabelHeight, animationEndYAxis);

            ObjectAnimator placeholderYAnimator = ObjectAnimator.OfFloat(viewCastles.Value[index], "scaleY", castleBottom + castleLabelHeight, animationEndYAxis);

            placeholderYAnimator.SetValues(holder);
            placeholderYAnimator.SetDuration(1000);
            placeholderYAnimator.SetInterpolator(new AccelerateDecelerateInterpolator());
            placeholderYAnimator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                viewCastles.Value[index].Top = (float)e.Animation.AnimatedValue;
                Invalidate();
            };

            return placeholderYAnimator;
        }

        private Color InterpolateColor(Color a, Color b, float proportion)
        {
            // The hue rises with proportion, from 0 when proportion is 0 to 102 when it is 1.
            float h = 0.4f * proportion * 255;

            return Color.HSVToColor( new float[] { h, 255, 255 * 1 / 255 } );
        }
    }
}
