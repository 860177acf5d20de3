/*
 * Draws a 24-hour chart as an Android view: a row of step bars in the upper area and a row of
 * active-time bars along the bottom. Step, calorie and distance figures sit above the bars, and
 * the active-time figure sits in the gap between the rows. Initialize copies the per-hour data,
 * totals the day and resets the animation lists. The first OnDraw after that builds the 6/12/18
 * hour labels in the supplied container, creates one animator per bar, starts them together and
 * raises OnHourSelected. Bar rectangles are kept across Initialize calls, so new data animates
 * each bar from its previous top, and taps choose the highlighted hour from their X position.
 */
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Console = System.Console;

namespace ActivityTracker.Interface
{
    /// <summary>
    /// Registers the class under this Java-visible name for the Android runtime. Initialize must
    /// run before the view is first drawn, because drawing reads the screen metrics and data lists
    /// that it sets.
    /// </summary>
    [Register("ActivityTracker.Engine.CustomHours")]
    public class CustomHours : View
    {
        /// <summary>
        /// Used for resources, fonts and the label views; every constructor sets it.
        /// </summary>
        Context hoursContext;
        /// <summary>
        /// True from Initialize until the end of the next OnDraw. While it is true, drawing builds
        /// the labels, sizes the rows and creates the animators.
        /// </summary>
        bool initialLoad;
        /// <summary>
        /// Screen metrics from Initialize; the pixel width sets the bar layout across the whole
        /// screen.
        /// </summary>
        DisplayMetrics screenSize;
        /// <summary>
        /// Bar width in pixels: the integer screen width over 23, minus two scaled pixels. For
        /// example, width 1080 at scaled density 3 gives 1080/23 = 46, then 46 - 6 = 40. Bars are
        /// spaced (width - castleWidth)/23 apart, so the 24th bar ends at the right edge.
        /// </summary>
        float castleWidth;
        /// <summary>
        /// Chooses the plain 6/12/18 hour labels over the AM/PM ones.
        /// </summary>
        bool timeFormat24;
        /// <summary>
        /// Last touch point. After the first touch, its X decides the highlighted hour in OnDraw.
        /// </summary>
        Point lastTappedPosition;
        /// <summary>
        /// While this is true, OnDraw highlights the hour with the most steps; the first touch
        /// clears it.
        /// </summary>
        bool autoSelect;
        /// <summary>
        /// Index of the highlighted hour into the per-hour lists. DrawIconsAndLabels reads all four
        /// string lists at this index.
        /// </summary>
        int selectedCastleId;
        /// <summary>
        /// Whole-day totals, shown in place of the hourly figures when the selected hour has no
        /// steps.
        /// </summary>
        string dayStepsText = "";
        string dayDistanceText = "";
        string dayCaloriesText = "";
        string dayTimeText = "";
        RelativeLayout hoursLabelsContainer;
        /// <summary>
        /// Even-hour and odd-hour colors of the active-time bars; colorTime1 also colors the
        /// active-time text.
        /// </summary>
        Color colorTime1 = new Color(218,230,166);
        Color colorTime2 = new Color(204,230,102);
        /// <summary>
        /// Copies of the caller's lists, one entry per hour. The float lists scale the bars, and
        /// the string lists are the texts shown for the selected hour.
        /// </summary>
        List<float> castleDataStepsValues;
        List<float> castleDataActiveTimeValues;
        List<string> castleDataSteps;
        List<string> castleDataDistance;
        List<string> castleDataCalories;
        List<string> castleDataActiveTime;

        /// <summary>
        /// Plays every bar animator of one Initialize together; it is cancelled when Initialize
        /// runs again.
        /// </summary>
        AnimatorSet animatorSet;
        Toolkit.HiddenReference<List<ObjectAnimator>> castleAnimators;              // A collection of animators for each castle
        Toolkit.HiddenReference<List<RectF>> viewCastles;                           // Stores drawing information for each castle (and calculates animation offset)
        Toolkit.HiddenReference<List<Paint>> viewCastlesPainter;                    // Stores Paint for each castle for fading out on animation
        int viewCastleIndex;                                                        // Indexes one castle per day
        float viewStepsCastleHeight;                                                // Keeps track of the steps displayed height
        float viewActiveTimeCastleHeight;                                           // Keeps track of the active time displayed height
        /// <summary>
        /// Set by Initialize and cleared after the first OnDraw, so the event, the animator setup
        /// and the start happen once per Initialize.
        /// </summary>
        bool doAnimation;

        /// <summary>
        /// Raised with the selected hour's index on the first draw after Initialize and on each
        /// touch that changes the hour.
        /// </summary>
        public event NewHourSelectedEventHandler OnHourSelected;
        public delegate void NewHourSelectedEventHandler(object sender, Toolkit.CustomEventArgs e);

        /// <summary>
        /// Standard Android view constructors. Each one only stores the context, so Initialize must
        /// still be called.
        /// </summary>
        public CustomHours(Context context) : base(context)
        {
            init(context);
        }

        public CustomHours(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            init(context);
        }

        public CustomHours(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            init(context);
        }

        private void init(Context ctx)
        {
            hoursContext = ctx;
        }

        /// <summary>
        /// Takes one value per hour for each series. dataActiveTimeValues needs at least as many
        /// entries as dataStepsValues, because the totals loop indexes both by the steps count.
        /// </summary>
        public void Initialize(RelativeLayout hoursLabelsContainer, DisplayMetrics screenSize, List<float> dataStepsValues, List<float> dataActiveTimeValues, List<string> dataSteps, List<string> dataDistance, List<string> dataCalories, List<string> dataActiveTime, bool timeFormat24)
        {
            this.hoursLabelsContainer = hoursLabelsContainer;
            this.screenSize = screenSize;

            // Copy over all the castle datasets
            castleDataStepsValues = new List<float>(dataStepsValues);
            castleDataActiveTimeValues = new List<float>(dataActiveTimeValues);
            castleDataSteps = new List<string>(dataSteps);
            castleDataDistance = new List<string>(dataDistance);
            castleDataCalories = new List<string>(dataCalories);
            castleDataActiveTime = new List<string>(dataActiveTime);

            this.timeFormat24 = timeFormat24;

            // Initialize stuff
            selectedCastleId = 0;
            // Resets the selection to auto-select. It also marks the next draw as a first draw, so
            // the labels, animators and event are done again.
            lastTappedPosition = new Point(0, 0);
            autoSelect = true;
            initialLoad = true;
            doAnimation = true;

            // Sum up the day's data
            int daySteps = 0;
            float dayActiveTime = 0.0f;
            // Steps are truncated to whole numbers before adding, while active time is summed as a
            // float and rounded once. Calories and distance come from the whole-day step total,
            // with distance rounded to one decimal.
            for (int i = 0; i < dataStepsValues.Count; i++)
            {
                daySteps = daySteps + (int)dataStepsValues[i];
                dayActiveTime = dayActiveTime + dataActiveTimeValues[i];
            }
            dayStepsText = Toolkit.FormatNumberByRegion(hoursContext, daySteps);
            dayTimeText = Toolkit.FormatNumberByRegion(hoursContext, (int)Math.Round(dayActiveTime));
            dayCaloriesText = Toolkit.FormatNumberByRegion(hoursContext, (int)Math.Round(Toolkit.CaloriesFromSteps(daySteps)));
            dayDistanceText = Toolkit.FormatNumberByRegion(hoursContext, Math.Round(Toolkit.DistanceFromSteps(daySteps), 1));

            // Calculate dimensions
            castleWidth = screenSize.WidthPixels / 23 - 2 * screenSize.ScaledDensity;

            // Animation
            if (viewCastles == null)
            {
                // Created only once per view and kept across Initialize calls. The stored tops
                // become the start points of the next animation, so bars move from their old
                // heights to their new ones.
                viewCastles = new Toolkit.HiddenReference<List<RectF>>();
                viewCastles.Value = new List<RectF>();
            }

            if (animatorSet != null)
            {
                // Stops the previous data's animators before they are replaced; their update
                // handlers write into the same kept rectangles.
                animatorSet.Cancel();
            }

            // Paints and animators are rebuilt for each Initialize and filled in bar order by the
            // first draw.
            viewCastlesPainter = new Toolkit.HiddenReference<List<Paint>>();
            viewCastlesPainter.Value = new List<Paint>();

            animatorSet = new AnimatorSet();

            castleAnimators = new Toolkit.HiddenReference<List<ObjectAnimator>>();
            castleAnimators.Value = new List<ObjectAnimator>();
        }

        /// <summary>
        /// Draws the two bar rows, the figures and the highlight line. On the first draw after
        /// Initialize it also sizes the rows, starts the animations and raises OnHourSelected.
        /// Animator updates call Invalidate, so this runs on every animation frame.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            float density = hoursContext.Resources.DisplayMetrics.ScaledDensity;
            int topPadding = (int)(35 * density);

            // Generate the hours labels on our initial load
            if (initialLoad)
            {
                // The labels are built on the first draw after Initialize, replacing those of an
                // earlier Initialize.
                GenerateLabels();
                // The area between the two top paddings is split two thirds for steps and one
                // third for active time. With Height 900 and scaled density 3, topPadding is 105,
                // so the step row's baseline is at y 460 and the active-time row is 230 tall,
                // ending at the bottom edge.
                viewStepsCastleHeight = (2.0f / 3.0f) * (Height - 2 * topPadding);
                viewActiveTimeCastleHeight = (1.0f / 3.0f) * (Height - 2 * topPadding);
            }

            // Bar indexes run across both rows: steps take 0 to 23 and active time 24 to 47, the
            // order in which the rectangles, paints and animators were added.
            viewCastleIndex = 0;

            DrawCastleBars(canvas, 0);
            DrawCastleBars(canvas, 1);

            // Cleared only after both rows are drawn, so both rows get their animators in this
            // pass.
            initialLoad = false;
            DrawIconsAndLabels(canvas);

            // Highlight (white line) position of tapped castle
            float castleMargin = (screenSize.WidthPixels - castleWidth) / 23;
            // The tapped X is divided by the spacing between bars to get an hour index. For
            // example, with a width of 1080 and castleWidth 40, the spacing is about 45.2, so a
            // tap at x=500 selects hour 11. A tap past the last bar selects the last hour.
            int hourIndex = Math.Min((int)(lastTappedPosition.X / castleMargin), castleDataStepsValues.Count - 1);
            Paint circlePaint = new Paint();
            circlePaint.SetStyle(Paint.Style.Fill);
            circlePaint.StrokeWidth = 2 * screenSize.ScaledDensity;
            circlePaint.AntiAlias = true;
            circlePaint.Color = Color.White;

            // Ascertain which bar has the highest intensity (in case the user has not specified an initial time)
            float maxIntensity = 0.0f;
            // Ties go to the earliest hour because the comparison is strict. If every hour has
            // zero steps, maxIntensity stays 0 and no line is drawn.
            int autoSelectIndex = 0;
            for (int i = 0; i < castleDataStepsValues.Count; i++)
            {
                if (castleDataStepsValues[i] > maxIntensity)
                {
                    maxIntensity = castleDataStepsValues[i];
                    autoSelectIndex = i;
                }
            }

            if (maxIntensity != 0)
            {
                // Draw the line along the selected time
                if (autoSelect)
                {
                    hourIndex = autoSelectIndex;
                }
                // selectedCastleId changes here only when some hour has steps.
                selectedCastleId = hourIndex;
                // Centers the line on the bar. For example, hour 11 with spacing 45.2 and width 40
                // gives x = 497.2 + 20 = 517.2.
                float selectedLinePos = castleMargin * hourIndex + castleWidth / 2;
                // No line is drawn for an hour with no steps, because the figures show day totals
                // instead.
                if (castleDataStepsValues[selectedCastleId] > 0)
                {
                    // One segment spans the step row from its top to its baseline; the other rises
                    // from the bottom edge through the active-time row.
                    canvas.DrawLine(selectedLinePos, topPadding + 15 * density, selectedLinePos, viewStepsCastleHeight, circlePaint);
                    canvas.DrawLine(selectedLinePos, Height, selectedLinePos, Height - viewActiveTimeCastleHeight, circlePaint);
                }
            }

            // Trigger OnHourSelected to update all other fields and plots with information from the newly selected time
            if (doAnimation)
            {
                // Runs once per Initialize; the animators collected during this draw are then
                // started together.
                OnHourSelected(this, new Toolkit.CustomEventArgs("", selectedCastleId, ""));
                animatorSet.PlayTogether(new List<Animator>(castleAnimators.Value));
                animatorSet.Start();
                doAnimation = false;
            }
        }

        /// <summary>
        /// Cuts four icons from one sprite sheet and draws each one with its figure. Steps,
        /// calories and distance form a row along the top, and active time sits in the gap between
        /// the two bar rows.
        /// </summary>
        private void DrawIconsAndLabels(Canvas canvas)
        {
            string selectedStepsText = castleDataSteps[selectedCastleId];
            string selectedCaloriesText = castleDataCalories[selectedCastleId];
            string selectedDistanceText = castleDataDistance[selectedCastleId];
            string selectedTimeText = castleDataActiveTime[selectedCastleId];

            // An hour with no steps shows the whole day's totals in all four fields.
            if (castleDataStepsValues[selectedCastleId] == 0)
            {
                selectedStepsText = dayStepsText;
                selectedCaloriesText = dayCaloriesText;
                selectedDistanceText = dayDistanceText;
                selectedTimeText = dayTimeText;
            }

            // Text painter setup
            Paint textPaint = new Paint();
            textPaint.AntiAlias = true;
            textPaint.SetTypeface(Toolkit.AvenirMediumFont(hoursContext));
            textPaint.TextSize = 19 * screenSize.ScaledDensity;

            // Hours display height
            float hoursPosY = Height - viewStepsCastleHeight - viewActiveTimeCastleHeight;

            // Icons painter setup
            BitmapFactory.Options options = new BitmapFactory.Options();
            // Decoding without density scaling keeps the sheet in raw pixels, so icon offsets can
            // be computed from iconWidth.
            options.InScaled = false;
            Bitmap iconsBitmap = Toolkit.GetIconsMainBitmap(hoursContext, options);
            float density = hoursContext.Resources.DisplayMetrics.ScaledDensity;
            // Each icon is drawn into a square 35 scaled pixels wide, from left to left +
            // circleRadius.
            int circleRadius = (int)(35 * density);
            // Source size of one icon in the sheet: 35 times the rounded display density, for
            // example 105 at density 3. Icon n starts at x = n * iconWidth.
            int iconWidth = (int)(35 * Math.Round(hoursContext.Resources.DisplayMetrics.Density));

            // Steps Icon
            float left = Width / 4 - circleRadius;
            // Icons start a quarter of the width apart. With Width 1080 and circleRadius 105, the
            // steps icon spans x 165 to 270, and the next two start at 435 and 705.
            float top = 0;
            float right = left + circleRadius;
            float bottom = top + circleRadius;
            textPaint.Color = Color.White;
            textPaint.SetStyle(Paint.Style.Stroke);
            Bitmap resizedBitmap = Bitmap.CreateBitmap(iconsBitmap, 0, 0, iconWidth, iconWidth);
            canvas.DrawBitmap(resizedBitmap, null, new RectF(left, top, right, bottom), textPaint);
            // Text starts 3 scaled pixels right of the icon, with its baseline 9 scaled pixels
            // above the icon's bottom.
            float textStartX = right + 3 * screenSize.ScaledDensity;
            float textStartY = bottom - 9 * screenSize.ScaledDensity;
            textPaint.Color = Toolkit.GetColorBlue1();
            textPaint.SetStyle(Paint.Style.Fill);
            canvas.DrawText(selectedStepsText, textStartX, textStartY, textPaint);

            // Calories Icon
            left += Width / 4;
            top = 0;
            right = left + circleRadius;
            bottom = top + circleRadius;
            textPaint.Color = Color.White;
            textPaint.SetStyle(Paint.Style.Stroke);
            resizedBitmap = Bitmap.CreateBitmap(iconsBitmap, iconWidth, 0, iconWidth, iconWidth);
            canvas.DrawBitmap(resizedBitmap, null, new RectF(left, top, right, bottom), textPaint);
            textStartX = right + 3 * screenSize.ScaledDensity;
            textStartY = bottom - 9 * screenSize.ScaledDensity;
            textPaint.SetTypeface(Toolkit.AvenirMediumFont(hoursContext));
            textPaint.TextSize = 19 * screenSize.ScaledDensity;
            textPaint.Color = Toolkit.GetColorBlue1();
            textPaint.SetStyle(Paint.Style.Fill);
            canvas.DrawText(selectedCaloriesText, textStartX, textStartY, textPaint);

            // Distance Icon
            left += Width / 4;
            top = 0;
            right = left + circleRadius;
            bottom = top + circleRadius;
            textPaint.Color = Color.White;
            textPaint.SetStyle(Paint.Style.Stroke);
            resizedBitmap = Bitmap.CreateBitmap(iconsBitmap, iconWidth * 2, 0, iconWidth, iconWidth);
            canvas.DrawBitmap(resizedBitmap, null, new RectF(left, top, right, bottom), textPaint);
            textStartX = right + 3 * screenSize.ScaledDensity;
            textStartY = bottom - 9 * screenSize.ScaledDensity;
            textPaint.SetTypeface(Toolkit.AvenirMediumFont(hoursContext));
            textPaint.TextSize = 19 * screenSize.ScaledDensity;
            textPaint.Color = Toolkit.GetColorBlue1();
            textPaint.SetStyle(Paint.Style.Fill);
            canvas.DrawText(selectedDistanceText, textStartX, textStartY, textPaint);

            // Time Icon
            left = Width / 2 - circleRadius;
            // Centers the icon vertically in the gap between the rows. In the Height 900 example
            // the gap spans y 460 to 670, so the top is 460 + 105 - 52 = 513. Horizontally the
            // icon ends at the view's center, which puts the text just right of it.
            top = viewStepsCastleHeight + (hoursPosY / 2) - (circleRadius / 2);
            right = left + circleRadius;
            bottom = top + circleRadius;
            textPaint.Color = Color.White;
            textPaint.SetStyle(Paint.Style.Stroke);
            resizedBitmap = Bitmap.CreateBitmap(iconsBitmap, iconWidth * 3, 0, iconWidth, iconWidth);
            canvas.DrawBitmap(resizedBitmap, null, new RectF(left, top, right, bottom), textPaint);
            textStartX = right + 3 * screenSize.ScaledDensity;
            textStartY = bottom - 9 * screenSize.ScaledDensity;
            textPaint.SetTypeface(Toolkit.AvenirMediumFont(hoursContext));
            textPaint.TextSize = 19 * screenSize.ScaledDensity;
            textPaint.Color = colorTime1;
            textPaint.SetStyle(Paint.Style.Fill);
            canvas.DrawText(selectedTimeText, textStartX, textStartY, textPaint);
        }

        /// <summary>
        /// Handles every touch event, moves included, and always returns true so the view keeps
        /// receiving the rest of the gesture.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // Disable automatic selection. The user is in control now.
            lastTappedPosition = new Point((int)e.GetX(), (int)e.GetY());
            // From here on, OnDraw highlights the touched hour rather than the busiest one.
            autoSelect = false;

            // Calculate the correct hour marker position
            float castleMargin = (screenSize.WidthPixels - castleWidth) / 23;
            // A tap past the last bar selects the last hour.
            int hourIndex = Math.Min((int)(lastTappedPosition.X / castleMargin), castleDataStepsValues.Count - 1);
            // Touching the same hour again redraws nothing and raises no event.
            if (hourIndex != selectedCastleId)
            {
                // While dragging, hours with no steps are skipped; a fresh press selects any hour,
                // including an empty one.
                if (castleDataStepsValues[hourIndex] > 0 || e.Action == MotionEventActions.Down)
                {
                    selectedCastleId = hourIndex;
                    Invalidate();
                    OnHourSelected(this, new Toolkit.CustomEventArgs("", hourIndex, ""));
                }    
            }
            return true;
        }
        /// <summary>
        /// Draws one row of 24 bars: id 0 is steps in the upper area and id 1 is active time along
        /// the bottom. Each hour gets a grey placeholder filling the row, and a colored bar whose
        /// height is the hour's share of a rounded-up scale maximum.
        /// </summary>
        void DrawCastleBars(Canvas canvas, int id)
        {
            List<float> dataValues = new List<float>(castleDataStepsValues);

            // The following x values are calculated based on the density and the base synthesis bar height
            // Y-values are 'inverted'; we have to start drawing from the top before we draw the synthesis bar
            // All positions are calculated relative to the height of the bar (or the inverted y coordinates)
            float barMaxHeight = viewStepsCastleHeight;
            float density = hoursContext.Resources.DisplayMetrics.ScaledDensity;
            int topPadding = (int)(35 * density);
            float barTop = topPadding + 15 * density;
            float baseline = barMaxHeight;
            float animationStartYAxis = topPadding + 15 * density;
            // Scale step: the row's top label is a multiple of 500 for steps, or of 5 for active
            // time.
            int synthesisFactor = 500;
            Color evenHourColor = Toolkit.GetColorBlue1();
            Color oddHourColor = Toolkit.GetColorBlue2();

            // Change values if we're drawing the active time castle
            if (id == 1)
            {
                synthesisFactor = 5;
                dataValues = new List<float>(castleDataActiveTimeValues);
                barMaxHeight = viewActiveTimeCastleHeight;
                // The active-time row hangs from the view's bottom edge, so its baseline is Height
                // and its top is barMaxHeight above it.
                barTop = Height - barMaxHeight;
                baseline = Height;
                animationStartYAxis = Height - barMaxHeight;
                evenHourColor = colorTime1;
                oddHourColor = colorTime2;
            }

            // Castle placeholders
            Color placeholderColorDark = new Color(19, 19, 19);
            Color placeholderColorLight = new Color(38, 38, 38);
            Paint bgCastlePainter = new Paint();

            // Draw each individual bar
            for (int i = 0; i < 24; i++)
            {
                // Part of code for aligning stuff evenly
                float castleMargin = (screenSize.WidthPixels - castleWidth) / 23 * i;

                // Create the background pattern for the castles
                bgCastlePainter.SetStyle(Paint.Style.Fill);
                bgCastlePainter.AntiAlias = true;
                // Hours 6, 12 and 18 get a lighter placeholder, matching the three hour labels.
                switch (i)
                {
                    case 6:
                    case 12:
                    case 18:
                        bgCastlePainter.Color = placeholderColorLight;
                        break;
                    default:
                        bgCastlePainter.Color = placeholderColorDark;
                        break;
                }
                // The placeholder spans the full height available to the bar.
                RectF castlePlaceholder = new RectF(castleMargin, animationStartYAxis, castleMargin + castleWidth, baseline);
                canvas.DrawRoundRect(castlePlaceholder, 8 * screenSize.ScaledDensity, 8 * screenSize.ScaledDensity, bgCastlePainter);
            }

            // Calculate the max value and define y-steps accordingly
            float maxValue = 0.0f;
            for (int i = 0; i < dataValues.Count; i++) {
                if (dataValues[i] > maxValue)
                {
                    maxValue = dataValues[i];
                }
            }
            // Rounds the maximum down to a multiple of the step and adds one step, so the scale
            // always exceeds the largest value. A maximum of 1234 steps gives (2 + 1) * 500 =
            // 1500, exactly 1000 also gives 1500, and 0 gives 500, so the division below never
            // divides by zero.
            int stepsTicks = (((int)maxValue / synthesisFactor) + 1) * synthesisFactor;

            // Draw the synthesis bars
            for (int i = 0; i < 24; i++)
            {
                float synthesisHeight = 0.0f;
                // Hours past the end of the data are drawn as empty.
                if (i < dataValues.Count)
                {
                    synthesisHeight = dataValues[i];
                }
                float yAxisRatio = synthesisHeight / stepsTicks;

                // This code makes sure that the height is properly distributed from the max height of the castle bar
                // It also calculates the Y-offset required for rendering from the baseline
                float castleMargin = (screenSize.WidthPixels - castleWidth) / 23 * i;
                // For both rows this is the distance from barTop to the baseline, so the target
                // top is baseline - barHeight * yAxisRatio. For example, a step-row barHeight of
                // 310 (460 - 150) with a ratio of 0.5 puts the top 155 above the baseline.
                float barHeight = id == 1 ? barMaxHeight : barMaxHeight - animationStartYAxis;
                // An empty hour targets the baseline itself, which is a zero-height bar.
                float animationEndYAxis = synthesisHeight == 0 ? baseline : Math.Min(barHeight - (barHeight * yAxisRatio) + barTop, barHeight + barTop);

                // Draw the castle bar
                if (initialLoad && doAnimation)
                {
                    // Setup the paint for drawing the castle bar
                    Paint barCastlePainter = new Paint();
                    barCastlePainter.SetStyle(Paint.Style.Fill);
                    barCastlePainter.AntiAlias = true;
                    barCastlePainter.Alpha = 255;

                    // Alternating colors set adjacent hours apart.
                    if (i % 2 == 0)
                    {
                        barCastlePainter.Color = evenHourColor;
                    }
                    else
                    {
                        barCastlePainter.Color = oddHourColor;
                    }

                    // Added in bar order, so the same index addresses a bar in the paint,
                    // rectangle and animator lists.
                    viewCastlesPainter.Value.Add(barCastlePainter);

                    // Calculate the rect on which to draw the bar and its animation beginnings
                    float animationStartY = baseline;
                    float animationStartX = baseline;
                    float animationEndY = animationEndYAxis;
                    // A rectangle already stored at this index comes from an earlier Initialize.
                    // Its top is where the animation starts, and it is rebuilt with the new left
                    // and right edges and its bottom at the baseline.
                    if (viewCastles != null && viewCastles.Value.Count > viewCastleIndex)
                    {
                        animationStartY = viewCastles.Value[viewCastleIndex].Top;
                        animationStartX = animationStartY;
                        animationEndY = animationEndYAxis;
                        viewCastles.Value[viewCastleIndex] = new RectF(castleMargin, animationStartX, castleMargin + castleWidth, baseline);
                    }
                    else
                    {
                        // On the first Initialize, each bar starts as a zero-height rectangle at
                        // the baseline.
                        viewCastles.Value.Add(new RectF(castleMargin, animationStartX, castleMargin + castleWidth, animationStartY));
                    }

                    // Fading is requested only when the bar moves to the baseline from some other
                    // top, that is, when its hour has dropped to zero.
                    castleAnimators.Value.Add(CreateAnimator(viewCastleIndex, animationEndY, animationStartY, baseline, animationStartX - animationEndY == 0 || animationEndY != baseline ? false : true));
                }
                
                // The bar is drawn while its hour has a value, or while its top is off the
                // baseline, which includes a bar that has faded to transparent.
                if (synthesisHeight > 0 || viewCastles.Value[viewCastleIndex].Top != baseline)
                {
                    canvas.DrawRoundRect(viewCastles.Value[viewCastleIndex], 8 * screenSize.ScaledDensity, 8 * screenSize.ScaledDensity, viewCastlesPainter.Value[viewCastleIndex]);
                }

                // Keeps counting across both calls in one OnDraw.
                viewCastleIndex = viewCastleIndex + 1;
            }

            // Draw high end labels
            Paint textPaint = new Paint();
            textPaint.SetStyle(Paint.Style.Fill);
            textPaint.AntiAlias = true;
            textPaint.Color = Color.LightGray;
            textPaint.TextSize = 12 * screenSize.ScaledDensity;
            // The scale maximum is written at the left edge, near the row's top.
            canvas.DrawText(stepsTicks.ToString(), 0, barTop + 12 * screenSize.ScaledDensity, textPaint);
        }

        /// <summary>
        /// Builds three TextViews for hours 6, 12 and 18. Their left margins place them roughly
        /// centered on bars 6, 12 and 18 inside the external container.
        /// </summary>
        void GenerateLabels()
        {
            int fontSize = 12;
            float fraction = 0.75f;
            Typeface face = Toolkit.AvenirDemiBoldFont(hoursContext);

            // The labels for each displayed hour
            TextView labelSix = new TextView(hoursContext);
            TextView labelTwelve = new TextView(hoursContext);
            TextView labelEighteen = new TextView(hoursContext);

            // Correct some spacing
            if (screenSize.ScaledDensity > 3)
            {
                // A smaller fraction shifts the labels less far left on screens with a scaled
                // density above 3.
                fraction = 0.65f;
            }

            // 06:00
            RelativeLayout.LayoutParams sixParams = new RelativeLayout.LayoutParams((int)(castleWidth * screenSize.ScaledDensity), RelativeLayout.LayoutParams.WrapContent);
            // The margin is the left edge of the next bar minus fraction * density * castleWidth.
            // With spacing 45.2, castleWidth 40 and density 3, that is (int)(316.4 - 90) = 226.
            // The label is 120 wide, so its center at 286 falls near the middle of bar 6 at 291.2.
            sixParams.LeftMargin = (int)((screenSize.WidthPixels - castleWidth) / 23 * 7 - (int)(fraction * screenSize.ScaledDensity * castleWidth));
            labelSix.LayoutParameters = sixParams;
            labelSix.SetTextSize(ComplexUnitType.Sp, fontSize);
            labelSix.Typeface = face;
            labelSix.SetTextColor(Color.LightGray);
            labelSix.Gravity = GravityFlags.Center;
            if (timeFormat24)
            {
                labelSix.Text = "6";
            }
            else
            {
                labelSix.Text = "6 AM";
            }

            // 12:00
            RelativeLayout.LayoutParams twelveParams = new RelativeLayout.LayoutParams((int)(castleWidth * screenSize.ScaledDensity), RelativeLayout.LayoutParams.WrapContent);
            twelveParams.LeftMargin = (int)((screenSize.WidthPixels - castleWidth) / 23 * 13 - (int)(fraction * screenSize.ScaledDensity * castleWidth));
            labelTwelve.LayoutParameters = twelveParams;
            labelTwelve.SetTextSize(ComplexUnitType.Sp, fontSize);
            labelTwelve.Typeface = face;
            labelTwelve.SetTextColor(Color.LightGray);
            labelTwelve.Gravity = GravityFlags.Center;
            if (timeFormat24)
            {
                labelTwelve.Text = "12";
            }
            else
            {
                labelTwelve.Text = "12 PM";
            }

            // 18:00
            RelativeLayout.LayoutParams eighteenParams = new RelativeLayout.LayoutParams((int)(castleWidth * screenSize.ScaledDensity), RelativeLayout.LayoutParams.WrapContent);
            eighteenParams.LeftMargin = (int)((screenSize.WidthPixels - castleWidth) / 23 * 19 - (int)(fraction * screenSize.ScaledDensity * castleWidth));
            labelEighteen.LayoutParameters = eighteenParams;
            labelEighteen.SetTextSize(ComplexUnitType.Sp, fontSize);
            labelEighteen.Typeface = face;
            labelEighteen.SetTextColor(Color.LightGray);
            labelEighteen.Gravity = GravityFlags.Center;
            if (timeFormat24)
            {
                labelEighteen.Text = "18";
            }
            else
            {
                labelEighteen.Text = "6 PM";
            }

            // Add views to the container, in place of the labels built before
            hoursLabelsContainer.RemoveAllViews();
            hoursLabelsContainer.AddView(labelSix);
            hoursLabelsContainer.AddView(labelTwelve);
            hoursLabelsContainer.AddView(labelEighteen);
        }

        /// <summary>
        /// Builds one bar's animation from its old top (animationStartYAxis) to its new one. Each
        /// update writes the animated value into the bar's rectangle top, optionally fades its
        /// paint, and invalidates the view. Screen y grows downward, so a start below the end means
        /// the bar grows.
        /// </summary>
        ObjectAnimator CreateAnimator(int index, float animationEndYAxis, float animationStartYAxis, float bottomY, bool changeAlpha = false)
        {
            float density = hoursContext.Resources.DisplayMetrics.ScaledDensity;
            float animationRange = animationStartYAxis - animationEndYAxis;
            float animationOffset = 15 * density;
            // A growing bar starts 15 scaled pixels above its old top, so it is visible from the
            // first frame.
            float adjustedStart = animationStartYAxis > animationEndYAxis ? animationStartYAxis - animationOffset : animationStartYAxis;
            // A target less than the offset away and within the offset of the baseline is raised
            // by the offset, unless start and target match. At density 3 (offset 45), growing from
            // 1000 to 980 runs from 955 to 935, and shrinking from 500 to the baseline at 1000
            // stops at 955.
            float adjustedEnd = animationRange < animationOffset && animationEndYAxis > bottomY - animationOffset && animationEndYAxis != animationStartYAxis ? animationEndYAxis - animationOffset : animationEndYAxis;
            ObjectAnimator scaleAnimator = ObjectAnimator.OfFloat(viewCastles.Value[index], "scaleY", adjustedStart, adjustedEnd);
            int animationSpeed = 500;
            // A bar whose old top is exactly the offset from its target is hidden at once. For
            // example, the bar that faded out at 955 above, when given zero again, runs from 955
            // toward 1000, so its paint is made transparent and the duration is 0.
            if (Math.Abs(animationEndYAxis - animationStartYAxis) == animationOffset)
            {
                viewCastlesPainter.Value[index].Alpha = 0;
                animationSpeed = 0;
            }
            scaleAnimator.SetDuration(animationSpeed);
            scaleAnimator.SetInterpolator(new Android.Views.Animations.AccelerateDecelerateInterpolator());
            scaleAnimator.Update += (object sender, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                float val = (float)e.Animation.AnimatedValue;
                if (changeAlpha)
                {
                    // Alpha falls linearly from 255 to 0 as the animation progresses.
                    viewCastlesPainter.Value[index].Alpha = (int)((1.0f - e.Animation.AnimatedFraction) * 255.0f);
                }
                // Writes into the kept rectangle that DrawCastleBars draws; the same rectangle
                // becomes the start point for the next Initialize.
                viewCastles.Value[index].Top = val;
                Invalidate();
            };

            return scaleAnimator;
        }
    }
}
