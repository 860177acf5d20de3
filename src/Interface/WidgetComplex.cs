/*
 * Draws a widget showing today's step count on a ring-shaped progress gauge, with one configurable
 * stat on each side: calories, distance or active minutes. OnUpdate starts the motion service if
 * it is not running. BuildRemoteViews then reads the steps title. GenerateViews sets the themed
 * background, fills the side slots through GenerateStat and the centre image through
 * GenerateWheel, and RegisterClicks makes the widget open the splash activity. Views and bitmaps
 * are kept in fields so that ClearMemory can detach and recycle them after the widget manager has
 * the views.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Widget;
using Java.Lang;

namespace ActivityTracker.Interface
{
    [BroadcastReceiver(Label = "ActivityTrackerWidget")]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE", "android.appwidget.action.APPWIDGET_ENABLED" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/appwidgetprovider")]

    public class WidgetComplex : AppWidgetProvider
    {
        // These are defaults only. GenerateViews replaces both with half of the shorter screen
        // side before anything is drawn.
        int bitmapWidth = 720;
        int bitmapHeight = 720;
        // This is the fraction of a full circle that the ring's track covers. 0.87 × 360 gives a
        // 313-degree arc, which leaves a gap of about 47 degrees at the bottom.
        float maxArcLength = 0.87f;

        // GenerateViews sets this from the theme, and GenerateStat and GenerateWheel read it, so
        // GenerateViews must assign it before it calls them.
        Color textColor;

        string stepsTitle = "";

        int fontSizeSteps = 65;
        int fontSizeStepsTitle = 40;

        int fontSizeStatValue = 10;
        int fontSizeStatUnits = 10;


        RemoteViews widgetView;
        RemoteViews leftWidgetView;
        RemoteViews rigtWidgetView;

        Bitmap mainIcons;

        Bitmap wheelBitmap;
        Bitmap bitmapStatBackground;

        // Each GenerateStat call overwrites these, mainIcons and bitmapStatBackground. After
        // GenerateViews they hold the right-hand stat's bitmaps, which are the ones ClearMemory
        // recycles.
        Bitmap statIconOriginal;
        Bitmap statIcon;

        public override void OnEnabled(Context context)
        {
            base.OnEnabled(context);
        }

        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // The motion service is started here if it is not already running. On Android 8 (API
            // 26) and later the platform requires StartForegroundService for this kind of start.
            if (!Toolkit.IsServiceRunning(context, typeof(ActivityTracker.Engine.MotionService)))
            {
                Intent serviceIntent = new Intent(context, typeof(ActivityTracker.Engine.MotionService));
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    context.StartForegroundService(serviceIntent);
                }
                else
                {
                    context.StartService(serviceIntent);
                }
            }

            // Updating by ComponentName pushes the same views to every instance of this provider,
            // not only to the ids passed in.
            ComponentName thisWidget = new ComponentName(context, Class.FromType(typeof(WidgetComplex)).Name);
            widgetView = BuildRemoteViews(context, appWidgetIds);

            try
            {
                appWidgetManager.UpdateAppWidget(thisWidget, widgetView);
            }
            catch (System.Exception ex)
            {
                Toolkit.Log(ex.ToString());
            }
            ClearMemory();

        }

        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);
        }

        private RemoteViews BuildRemoteViews(Context context, int[] appWidgetIds)
        {
            // This must be set before GenerateViews runs, because GenerateWheel draws it under the
            // step count.
            stepsTitle = context.Resources.GetString(Resource.String.title_steps).ToUpper();
            GenerateViews(context, appWidgetIds);
            RegisterClicks(context, appWidgetIds, widgetView);
            return widgetView;
        }

        private void GenerateViews(Context context, int[] appWidgetIds)
        {
            int[] appTransparencyValues = new int[] { 10, 30, 50, 70, 90 };
            // The setting is used as an index from 0 to 4 into appTransparencyValues. Stored
            // values from 5 to 100 are treated as percentages, mapped to a bucket by range and
            // written back. For example, 35 becomes 1, which is 30 %.
            int selectedTransparencyIndex = AppState.Get.TodayWidgetTransparency;

            //Workaround for Automapper backward serialization/deserialization
            if (selectedTransparencyIndex > 4 && selectedTransparencyIndex <= 20)
            {
                selectedTransparencyIndex = 0;
                AppState.Get.TodayWidgetTransparency = 0;
            }
            else if (selectedTransparencyIndex > 20 && selectedTransparencyIndex <= 40)
            {
                selectedTransparencyIndex = 1;
                AppState.Get.TodayWidgetTransparency = 1;
            }
            else if (selectedTransparencyIndex > 40 && selectedTransparencyIndex <= 60)
            {
                selectedTransparencyIndex = 2;
                AppState.Get.TodayWidgetTransparency = 2;
            }
            else if (selectedTransparencyIndex > 60 && selectedTransparencyIndex <= 80)
            {
                selectedTransparencyIndex = 3;
                AppState.Get.TodayWidgetTransparency = 3;
            }
            else if (selectedTransparencyIndex > 80 && selectedTransparencyIndex <= 100)
            {
                selectedTransparencyIndex = 4;
                AppState.Get.TodayWidgetTransparency = 4;
            }

            // This turns a transparency percentage into an opacity byte. Index 2 gives 50 %, and
            // 255 − (int)127.5 = 128, which is hex 80, so the dark colour is #80262626. Across the
            // five buckets alpha runs from 230 (E6) down to 26 (1A), so the hex always has two
            // digits and the string stays a valid #AARRGGBB.
            int Alpha = 255 - (int)((appTransparencyValues[selectedTransparencyIndex] / 100f) * 255);
            string clockBackgroundColor = "#" + Alpha.ToString("X") + "262626"; //Dark

            textColor = Color.White;

            if (AppState.Get.TodayWidgetTheme == 1)//Light
            {
                clockBackgroundColor = "#" + Alpha.ToString("X") + "FFFFFF";
                textColor = Color.Black;
            }

            // The square canvas is half the shorter screen side, so 1080 × 1920 gives 540 × 540.
            // With 540, the font sizes below come out as 108, 81, 135 and 97 px.
            bitmapWidth = context.Resources.DisplayMetrics.WidthPixels / 2;
            bitmapHeight = bitmapWidth;

            if (context.Resources.DisplayMetrics.WidthPixels > context.Resources.DisplayMetrics.HeightPixels)
            {
                bitmapWidth = context.Resources.DisplayMetrics.HeightPixels / 2;
                bitmapHeight = bitmapWidth;
            }


            fontSizeStatValue = (int)System.Math.Round(0.2f * bitmapHeight);
            fontSizeStatUnits = (int)System.Math.Round(0.15f * bitmapHeight);

            fontSizeSteps = (int)System.Math.Round(0.25f * bitmapHeight);
            fontSizeStepsTitle = (int)System.Math.Round(0.18f * bitmapHeight);


            widgetView = new RemoteViews(context.PackageName, Resource.Layout.complex_widget);
            leftWidgetView = GenerateStat(context, true);
            rigtWidgetView = GenerateStat(context, false);

            widgetView.SetInt(Resource.Id.wrappingLayout, "setBackgroundColor", Color.ParseColor(clockBackgroundColor));


            //On how to use RemoveALlViews - https://stackoverflow.com/questions/4065901/how-to-update-android-widget-with-a-recreated-remoteview-object
            widgetView.RemoveAllViews(Resource.Id.wrapperLeft);
            widgetView.RemoveAllViews(Resource.Id.wrapperRight);

            wheelBitmap = GenerateWheel(context);

            widgetView.AddView(Resource.Id.wrapperLeft, leftWidgetView);
            widgetView.AddView(Resource.Id.wrapperRight, rigtWidgetView);

            widgetView.SetImageViewBitmap(Resource.Id.clockView, wheelBitmap);
        }

        private RemoteViews GenerateStat(Context context, bool leftStat)
        {
            // The setting picks the stat: 0 is calories, 1 is distance and 2 is active minutes.
            // Any other value leaves the texts empty and the icon index at 0.
            int index = leftStat ? AppState.Get.TodayWidgetLeftStat : AppState.Get.TodayWidgetRightStat;
            RemoteViews view = new RemoteViews(context.PackageName, Resource.Layout.complex_widget_substat);

            string statValueTitle = "";
            string statValue = "";
            int iconIndex = 0;

            // This is 3 % of the bitmap height, so 540 gives 16 px. It is the gap between the
            // centre lines and the text.
            int statPadding = (int)(bitmapHeight * 0.03f);

            bitmapStatBackground = Bitmap.CreateBitmap(bitmapWidth, bitmapHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmapStatBackground);

            switch (index)
            {
                case (0): //Calories
                    statValue = ((int)System.Math.Round(Toolkit.CaloriesFromSteps(AppState.Get.TodayStepsCount), 0)).ToString();
                    statValueTitle = "KCAL";
                    iconIndex = 1;
                    break;
                case (1): //Distance
                    statValue = Toolkit.FormatNumberByRegion(context, (float)System.Math.Round(Toolkit.DistanceFromSteps(AppState.Get.TodayStepsCount), 1),1);
                    iconIndex = 2;
                    if (AppState.Get.MetricSystem)
                    {
                        statValueTitle = "KM";
                    }
                    else
                    {
                        statValueTitle = context.Resources.GetString(Resource.String.title_mi).ToUpper();
                    }
                    break;
                case (2): //Time
                    statValue = ((int)System.Math.Round(AppState.Get.TodayActiveTime, 0)).ToString();
                    statValueTitle = "MIN";
                    iconIndex = 3;
                    break;
            }

            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InScaled = false;

            mainIcons = Toolkit.GetIconsMainBitmap(context, options, true);

            float sizeIcon = 140;

            Paint paintIcon = new Paint();
            paintIcon.AntiAlias = true;
            paintIcon.FilterBitmap = true;
            paintIcon.Dither = true;

            // Multiply tinting keeps the icon's transparency and moves its colour towards the text
            // colour. White leaves the icon as drawn, and black turns its opaque pixels black.
            paintIcon.SetColorFilter(new PorterDuffColorFilter(textColor, PorterDuff.Mode.Multiply));

            // Icon size is a share of the canvas that shrinks as text density grows. At
            // ScaledDensity 3, 4/3 × 0.1 ≈ 0.133, and 0.133 × 540 × 0.9 gives a 64 px icon.
            float iconScale = (4f / context.Resources.DisplayMetrics.ScaledDensity) * 0.1f;

            int scaledIconWidth = (int)(iconScale * bitmapWidth * 0.9f);
            int scaledIconHeight = (int)(iconScale * bitmapHeight * 0.9f);

            // The icons sit side by side in 140-pixel cells, and iconIndex picks the cell. For
            // example, distance (2) is cut from x = 280.
            statIconOriginal = Bitmap.CreateBitmap(mainIcons, (int)(iconIndex * sizeIcon), 0, (int)sizeIcon, (int)sizeIcon);
            statIcon = Bitmap.CreateScaledBitmap(statIconOriginal, scaledIconWidth, scaledIconHeight, true);

            // The offsets multiply the icon size by the screen density. At density 3 a 64 px icon
            // starts 192 px left of centre (x = 78), with its top 96 px above centre (y = 174) on
            // a 540 canvas.
            int yStatIcon = (bitmapStatBackground.Height / 2) - (int)(statIcon.Height * context.Resources.DisplayMetrics.Density) / 2;
            int xStatIcon = (bitmapStatBackground.Width / 2) - (int)(statIcon.Width * context.Resources.DisplayMetrics.Density);

            canvas.DrawBitmap(statIcon, xStatIcon, yStatIcon, paintIcon);


            //Drawn Text (Label and Subtitle)
            TextPaint paintLabel = new TextPaint();
            paintLabel.AntiAlias = true;

            paintLabel.TextSize = fontSizeStatValue;
            paintLabel.Color = textColor;
            paintLabel.SetTypeface(Toolkit.AvenirDemiBoldFont(context));

            paintLabel.TextAlign = Paint.Align.Left;
            Rect boundRect = new Rect();
            paintLabel.GetTextBounds(statValue, 0, statValue.Length, boundRect);

            // DrawText's y is the text baseline. The value therefore sits just above the
            // horizontal centre and starts just right of the vertical one, at (286, 254) on a 540
            // canvas.
            int yLabel = (bitmapStatBackground.Height / 2) - statPadding;
            int xLabel = (bitmapStatBackground.Width / 2) + statPadding;
            canvas.DrawText(statValue, xLabel, yLabel, paintLabel);


            paintLabel.TextSize = fontSizeStatUnits;
            paintLabel.Color = Color.Gray;

            Rect titleBounds = new Rect();
            paintLabel.GetTextBounds(statValueTitle, 0, statValueTitle.Length, titleBounds);

            // The unit's baseline sits below the value's baseline by the value's measured height
            // plus two paddings, and it is left-aligned with the value.
            int yLabelSub = yLabel + boundRect.Height() + (2 * statPadding);
            int xLabelSub = xLabel;
            canvas.DrawText(statValueTitle, xLabelSub, yLabelSub, paintLabel);

            view.SetImageViewBitmap(Resource.Id.backgroundImageView, bitmapStatBackground);
            return view;
        }

        private Bitmap GenerateWheel(Context context)
        {
            // The daily goal is one seventh of the weekly target, and ratio compares today's steps
            // with it. For example, 5,000 steps against a 10,000 goal gives 0.5.
            float stepsTarget = (AppState.Get.TargetWeeklySteps / 7);
            string stepsTodayStr = Toolkit.FormatNumberByRegion(context, AppState.Get.TodayStepsCount, 0);

            float ratio = (AppState.Get.TodayStepsCount / stepsTarget);

            // Hue rises linearly from 0 to 85 (1/3 × 255) as progress grows and stays at 85 once
            // the goal is passed, so 0.5 gives 42.5. The resulting colour is used only for the
            // background track.
            float hue = ratio > 1f ? 85f : ((1f / 3f) * ratio) * 255f;
            float brightness = AppState.Get.TodayWidgetTheme == 0 ? 0.2f : 0.8f;


            // The stroke is 12 px per unit of text density, which is 36 px at ScaledDensity 3. The
            // arcs are inset by half of it so the stroke stays inside the bitmap.
            float sizeStrokeWidth = 12f * (context.Resources.DisplayMetrics.ScaledDensity);

            var color = Color.HSVToColor(new float[] { hue, 255, brightness });

            // The gradient runs red, yellow, green around the centre. The −253° rotation puts its
            // red start 8° before the arc's −245° start, so the bar shades from red towards green
            // as it lengthens.
            Shader shader = new SweepGradient(bitmapWidth / 2, bitmapHeight / 2, new int[] { (int)Color.Red, (int)Color.Yellow, (int)Color.Green }, new float[] { 0f, 0.45f, 1f });
            Matrix gradient_matrix = new Matrix();
            gradient_matrix.SetRotate(-253, (bitmapWidth / 2), (bitmapHeight / 2));
            shader.SetLocalMatrix(gradient_matrix);


            // The ratio is scaled to the ring's track, so 50% progress fills 0.435 of the circle
            // and the goal fills the whole track. The result is clamped to 0 to 0.87.
            float arcLenght = ratio * maxArcLength;
            if (arcLenght > maxArcLength)
            {
                arcLenght = maxArcLength;
            }
            else if (arcLenght < 0)
            {
                arcLenght = 0;
            }
            // The sweep is cut to whole degrees, so 0.435 of the circle, which is 156.6, is drawn
            // as 156.
            float sweep = (int)(360f * arcLenght);

            Bitmap newBitmap = Bitmap.CreateBitmap(bitmapWidth, bitmapHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(newBitmap);

            Paint progressBackgroundPaint = new Paint();
            progressBackgroundPaint.SetStyle(Paint.Style.Stroke);
            progressBackgroundPaint.StrokeWidth = sizeStrokeWidth;
            progressBackgroundPaint.StrokeCap = Paint.Cap.Round;
            progressBackgroundPaint.AntiAlias = true;
            progressBackgroundPaint.Color = color;

            Paint paint = new Paint();
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = sizeStrokeWidth;
            paint.StrokeCap = Paint.Cap.Round;
            paint.AntiAlias = true;
            paint.SetShader(shader);

            //Drawn Text (Steps and Steps Subtitle)

            TextPaint paintSteps = new TextPaint();
            paintSteps.AntiAlias = true;

            paintSteps.TextSize = fontSizeSteps;
            paintSteps.Color = textColor;
            paintSteps.SetTypeface(Toolkit.AvenirDemiBoldFont(context));

            paintSteps.TextAlign = Paint.Align.Left;
            Rect boundRect = new Rect();
            paintSteps.GetTextBounds(stepsTodayStr, 0, stepsTodayStr.Length, boundRect);

            // The count is centred on its measured bounds and shifted left by a third of the
            // stroke width. Its baseline sits a quarter of its height above the centre line.
            int yLabel = (bitmapWidth / 2) - (boundRect.Height() / 4);
            int xLabel = (bitmapWidth / 2) - boundRect.CenterX() - ((int)sizeStrokeWidth / 3);



            TextPaint paintStepsTitle = new TextPaint();
            paintStepsTitle.AntiAlias = true;

            paintStepsTitle.TextSize = fontSizeStepsTitle;
            paintStepsTitle.Color = Color.Gray;
            paintStepsTitle.SetTypeface(Toolkit.AvenirDemiBoldFont(context));

            paintStepsTitle.TextAlign = Paint.Align.Left;
            Rect titleBounds = new Rect();
            paintStepsTitle.GetTextBounds(stepsTitle, 0, stepsTitle.Length, titleBounds);

            // The title's baseline sits below the count's baseline by the count's measured height
            // plus 20 dp, and the title is centred the same way as the count.
            int yLabelSub = (int)(yLabel + boundRect.Height() + 20 * ((context.Resources.DisplayMetrics.Density)));
            int xLabelSub = (bitmapWidth / 2) - titleBounds.CenterX() - ((int)sizeStrokeWidth / 3);

            //Draw Progress Bars
            canvas.DrawArc(sizeStrokeWidth / 2, sizeStrokeWidth / 2, bitmapWidth - sizeStrokeWidth / 2, bitmapHeight - sizeStrokeWidth / 2, -245f, (int)(360 * maxArcLength), false, progressBackgroundPaint);
            // The progress arc shares the track's bounds and its −245° start. It is drawn after
            // the track so it covers it, and the text is drawn last so it lies on top.
            canvas.DrawArc(sizeStrokeWidth / 2, sizeStrokeWidth / 2, bitmapWidth - (sizeStrokeWidth / 2), bitmapHeight - (sizeStrokeWidth / 2), -245, sweep, false, paint);

            //Draw Number and Steps Subtitle
            canvas.DrawText(stepsTodayStr, xLabel, yLabel, paintSteps);

            canvas.DrawText(stepsTitle, xLabelSub, yLabelSub, paintStepsTitle);

            return newBitmap;
        }

        private void RegisterClicks(Context context, int[] appWidgetIds, RemoteViews widgetView)
        {
            // A tap anywhere on the widget opens the splash activity as a new task, which the
            // platform requires when an activity is started from outside an activity. The MAIN
            // action and LAUNCHER category match a normal launcher start.
            Intent intent = new Intent(context, typeof(ActivitySplashScreen));
            //Check change in Android Manifest also
            intent.AddCategory("android.intent.category.LAUNCHER");
            intent.SetAction("android.intent.action.MAIN");
            intent.SetFlags(ActivityFlags.NewTask);
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, 0, intent, 0);
            widgetView.SetOnClickPendingIntent(Resource.Id.wrappingLayout, pendingIntent);
        }

        private void ClearMemory()
        {
            // This detaches the bitmaps from all three views and then recycles the bitmaps still
            // held in the fields. It must run after GenerateViews, which sets every field read
            // here.
            widgetView.SetImageViewBitmap(Resource.Id.clockView, null);
            leftWidgetView.SetImageViewBitmap(Resource.Id.backgroundImageView, null);
            rigtWidgetView.SetImageViewBitmap(Resource.Id.backgroundImageView, null);

            wheelBitmap.Recycle();
            bitmapStatBackground.Recycle();
            mainIcons.Recycle();

            statIconOriginal.Recycle();
            statIcon.Recycle();
            
        }
    }
}
