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
    /// <summary>
    /// The registered Java name sits under the Engine namespace while the class is in Interface, so
    /// layouts must use that registered name.
    /// </summary>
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
        /// Raw values, kept so colours and non-positive entries still refer to the unscaled numbers
        /// after castleDataValues is scaled to 0..1.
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
        int castleLabelHeight;
    
        bool initialLoad = true;

        AnimatorSet animatorSet;
        // @ATTENTION: to make sure GC doesn't destroy these during the animations.
        Toolkit.HiddenReference<List<ObjectAnimator>> castleAnimators;
        // All displayed castle rectangles
        Toolkit.HiddenReference<List<RectF>> viewCastles;

        int visibleCastles = 7;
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
        /// Must be called before the view is measured or drawn, because every field used by
        /// OnMeasure and OnDraw is set here. The label lists are indexed with the same index as
        /// castleDataValues, so each must be at least as long.
        /// </summary>
        public void Initialize(DisplayMetrics screenSize, List<float> castleDataValues, List<string> castleDataSteps, List<string> castleDataDistance, List<string> castleDataCalories, List<string> castleDataBottomText, int castleType, int visibleCastles, float goalValue, bool hasGoalGuideline, int separatorInterval, int separatorOffset, int renderedCastles = 30, bool doAnimate = true)
        {
            Toolkit.Log("CustomCastles Init");

            this.screenSize = screenSize;

            // Copied so normalising does not overwrite the caller's list.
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

            // For a 1080 px wide screen, spacer = 1080 / 37.5 = 28.8 px. With 7 visible bars,
            // width = (1080 - 6 * 28.8) / 7 = 129.6 px, so exactly visibleCastles bars and their
            // gaps fill the screen.
            castleDimSpacer = screenSize.WidthPixels / 37.5f;
            castleDimWidth = (screenSize.WidthPixels - (visibleCastles - 1) * castleDimSpacer) / visibleCastles;
            Toolkit.Log(String.Format("CustomCastles.ScrollWidth: {0}", Width));
            Toolkit.Log(String.Format("castleDimSpacer: {0}", castleDimSpacer));

            castleLabelTopType = 1;
            // Height of each text band, one above and one below the bars, so the bars get Height
            // minus two bands.
            castleLabelHeight = (int)( 18 * screenSize.ScaledDensity );
            viewCastles = new Toolkit.HiddenReference<List<RectF>>();
            viewCastles.Value = new List<RectF>();

            animatorSet = new AnimatorSet();
            castleAnimators = new Toolkit.HiddenReference<List<ObjectAnimator>>();
            castleAnimators.Value = new List<ObjectAnimator>();
            
            // Needs castleDataValuesOrig and renderedCastles to be set first.
            NormalizeValues();
            
            // About 23 px on a 1080 px screen.
            castleCornerRadius = screenSize.WidthPixels / 46.9565f;
            Toolkit.Log(String.Format("castleCornerRadius: {0}", castleCornerRadius));
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Only the last renderedCastles values are drawn, so the width covers at most that
            // many bars. With 30 bars of 129.6 px and 28.8 px gaps, width = 30 * 158.4 - 28.8 =
            // 4723.2 px, since there is no gap after the last bar.
            int castleCount = castleDataValues.Count();
            if (castleCount > renderedCastles)
            {
                castleCount = renderedCastles;
            }
            SetMeasuredDimension((int)(castleCount * (castleDimWidth + castleDimSpacer) - castleDimSpacer), heightMeasureSpec);
        }

        protected override void OnDraw(Canvas canvas)
        {
            int startingIndex = 0;
            if (renderedCastles < castleDataValues.Count())
            {
                startingIndex = castleDataValues.Count() - renderedCastles;
            }

            // While bars animate, the animators hold the existing RectF objects and change their
            // Top, so the list is rebuilt only when nothing is running.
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
        /// Index counts from the right edge, so 0 is the newest bar. With 158.4 px per bar and gap,
        /// a tap 200 px left of the right edge gives (200 - 41.6) / 158.4 = 1. When there are fewer
        /// bars than fit on screen, the empty slots are taken off the screen width first.
        /// </summary>
        public int GetCastleIdex(float tapPosX)
        {
            float castleTotalWidthSpacer = castleDimWidth + castleDimSpacer;
            float xPos = Width - tapPosX;

            int maxAllowedWidth = Width;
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
            int xPos = (int)Math.Round(maxAllowedWidth - (castleIndex + 1) * castleTotalWidthSpacer + castleDimSpacer);

            if (castleDataSteps.Count < visibleCastles || castleIndex < visibleCastles)
            {
                xPos = 0;
            }

            return xPos;
        }


        /// <summary>
        /// The animator set may already be gone on the Java side; that case counts as not running.
        /// </summary>
        public bool AnimationsRunning()
        {
            if (animatorSet == null)
            {
                return false;
            }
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

        /// <summary>
        /// Scales the drawn range so its largest raw value becomes 1, e.g. raw 2000, 8000, 4000
        /// becomes 0.25, 1, 0.5. Entries of 0 or less keep their copied value.
        /// </summary>
        void NormalizeValues()
        {
            int startingIndex = renderedCastles < castleDataValues.Count ? Math.Max(castleDataValues.Count - renderedCastles, 0) : 0;
            float renderedCastlesCount = renderedCastles < castleDataValues.Count ? Math.Min(renderedCastles, castleDataValuesOrig.Count) : castleDataValuesOrig.Count;

            // Only the last renderedCastles entries are scanned, the same range OnDraw draws.
            maxDataValue = 0;
            for (int i = startingIndex; i < startingIndex + renderedCastlesCount; i++)
            {
                if (castleDataValuesOrig[i] > maxDataValue)
                {
                    maxDataValue = castleDataValuesOrig[i];
                }
            }

            for (int i = startingIndex; i < startingIndex + renderedCastlesCount; i++)
            {
                if (castleDataValuesOrig[i] > 0)
                {
                    castleDataValues[i] = castleDataValuesOrig[i] / maxDataValue;
                }
            }
        }

        /// <summary>
        /// Paints in this order: background slots, goal line, then bars and labels, so bars are
        /// drawn over the line.
        /// </summary>
        void DrawCastleBars(Canvas canvas, int startingIndex)
        {
            float castleBottom = Height - 2 * castleLabelHeight;

            float currentCastleX0 = 0 + PaddingLeft;
            float currentCastleX1 = currentCastleX0 + castleDimWidth;
            float currentCastleY2 = castleBottom + castleLabelHeight;

            Paint p3 = new Paint();
            p3.SetStyle(Paint.Style.Fill);
            p3.AntiAlias = true;
            p3.Color = Color.White;

            p3.TextSize = 12 * screenSize.ScaledDensity;
            p3.SetTypeface(Toolkit.AvenirMediumFont(castleContext));


            float currentCastleX00 = 0 + PaddingLeft;
            float currentCastleY00 = 0 + castleLabelHeight;


            float currentCastleX10 = currentCastleX00 + castleDimWidth;
            float currentCastleY20 = currentCastleY00 + castleBottom;

            Color pastColor0 = new Color(19, 19, 19);
            Color recentColor = new Color(38, 38, 38);

            bool noSeparator = separatorInterval == -1;

            int renderedCastlesCount = renderedCastles;
            if (renderedCastlesCount > castleDataValues.Count)
            {
                renderedCastlesCount = castleDataValues.Count;
            }

            // Picks which background slots get the lighter colour: the first is this many slots
            // after startingIndex, then every separatorInterval slots.
            int currentRenderedCastlesCount = (renderedCastlesCount - separatorOffset) % separatorInterval;

            for (int i = startingIndex; i < castleDataValues.Count; i++)
            {
                Paint p4 = new Paint();
                if (i == startingIndex + currentRenderedCastlesCount && !noSeparator)
                {
                    p4.Color = recentColor;
                    currentRenderedCastlesCount += separatorInterval;
                }
                else
                {
                    p4.Color = pastColor0;
                }
                p4.SetStyle(Paint.Style.Fill);
                p4.AntiAlias = true;

                RectF background = new RectF(currentCastleX00, currentCastleY00, currentCastleX10, currentCastleY20);
                // @ATTENTION: Sometimes throws an exception (notify devs. Or ignore, can't find the offending code)
                try
                {
                    canvas.DrawRoundRect(background, castleCornerRadius, castleCornerRadius, p4);
                }
                catch (Exception ex)
                {
                    Toolkit.Log(String.Format("CustomCastles exception: {0}", ex));
                }
                currentCastleX00 = currentCastleX10 + castleDimSpacer;
                currentCastleX10 = currentCastleX00 + castleDimWidth;
            }


            if (hasGoalGuideline)
            {
                float scaledDensity = castleContext.Resources.DisplayMetrics.ScaledDensity;

                Paint p5 = new Paint();
                p5.Color = Color.Argb(64, 255, 255, 255);
                p5.SetStyle(Paint.Style.Stroke);
                p5.StrokeWidth = 5 * scaledDensity;
                p5.AntiAlias = true;


                // The line marks raw value 1, at 1 / maxDataValue of the bar height. It is kept at
                // least 2.5 sp below the top label band so the 5 sp stroke is not cut off.
                canvas.DrawLine(PaddingLeft, Math.Max(castleBottom - castleBottom * (1 / maxDataValue) + castleLabelHeight, castleLabelHeight + 2.5f * scaledDensity), Width, Math.Max(castleBottom - castleBottom * (1 / maxDataValue) + castleLabelHeight, castleLabelHeight + 2.5f * scaledDensity), p5);
            }


            for (int i = startingIndex; i < castleDataValues.Count; i++)
            {
                float currentCastleY0 = castleBottom - (castleBottom * castleDataValues[i]) + castleLabelHeight;
                // Hue runs from red at raw 0 to green at raw 1 and above; type 2 uses alternating
                // blues instead.
                Color c0 = InterpolateColor(Color.Red, Color.Green, castleDataValuesOrig[i] >= 1 ? 1 : castleDataValuesOrig[i]);
                if (castleType == 2)
                {
                    c0 = i % 2 == 0 ? Toolkit.GetColorBlue1() : Toolkit.GetColorBlue2();
                }
                Paint p2 = new Paint();
                p2.Color = c0;
                p2.SetStyle(Paint.Style.Fill);
                p2.AntiAlias = true;

                // On the first draw, bars start flat at the baseline and an animator grows each to
                // its real top; afterwards they are drawn at their final height.
                if (initialLoad && doAnimation)
                {
                    viewCastles.Value.Add(new RectF(currentCastleX0, castleBottom, currentCastleX1, currentCastleY2));
                    castleAnimators.Value.Add(CreateAnimator(i - startingIndex, currentCastleY0));
                }
                else
                {
                    viewCastles.Value.Add(new RectF(currentCastleX0, currentCastleY0, currentCastleX1, currentCastleY2));
                }

                string topText = GetTopLabelText(i);
                Rect r = new Rect();
                int offsetc = 0;
                p2.GetTextBounds(topText, 0, topText.Length, r);
                // Centres the label in the bar, plus a 2 sp nudge.
                offsetc = (int)((castleDimWidth - r.Width() * screenSize.ScaledDensity) / 2f) + (int)(2 * screenSize.ScaledDensity);

                canvas.DrawText(topText, currentCastleX0 + offsetc, castleLabelHeight - 6 * screenSize.ScaledDensity, p3);

                // @ATTENTION: Sometimes throws an exception (notify devs. Or ignore, can't find the offending code)
                try
                {
                    canvas.DrawRoundRect(viewCastles.Value[i - startingIndex], castleCornerRadius, castleCornerRadius, p2);
                }
                catch (Exception ex)
                {
                    Toolkit.Log(String.Format("CustomCastles exception: {0}", ex));
                }

                p2.GetTextBounds(castleDataBottomText[i].ToString(), 0, castleDataBottomText[i].ToString().Length, r);
                offsetc = (int)((castleDimWidth - r.Width() * screenSize.ScaledDensity) / 2f) + (int)(2 * screenSize.ScaledDensity);
                
                canvas.DrawText(castleDataBottomText[i].ToString(), currentCastleX0 + offsetc, Height, p3);

                currentCastleX0 = currentCastleX1 + castleDimSpacer;
                currentCastleX1 = currentCastleX0 + castleDimWidth;
            }


            // Animates once only; later redraws, including those fired by the animators, skip
            // this.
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
            // The holder replaces the "scaleY" values set below, and only the Update handler moves
            // the bar, by writing Top directly.
            PropertyValuesHolder holder = PropertyValuesHolder.OfFloat("Property_Y", castleBottom + castleLabelHeight, animationEndYAxis);

            ObjectAnimator placeholderYAnimator = ObjectAnimator.OfFloat(viewCastles.Value[index], "scaleY", castleBottom + castleLabelHeight, animationEndYAxis);

            placeholderYAnimator.SetValues(holder);
            placeholderYAnimator.SetDuration(1000);
            placeholderYAnimator.SetInterpolator(new AccelerateDecelerateInterpolator());
            placeholderYAnimator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                // The captured index addresses viewCastles, so that list must not be replaced
                // while this runs; OnDraw keeps it for that reason.
                viewCastles.Value[index].Top = (float)e.Animation.AnimatedValue;
                Invalidate();
            };

            return placeholderYAnimator;
        }

        private Color InterpolateColor(Color a, Color b, float proportion)
        {
            float h = 0.4f * proportion * 255;

            return Color.HSVToColor( new float[] { h, 255, 255 * 1 / 255 } );
        }
    }
}
