/*
 * A smaller widget that shows today's step count next to a shoe icon tinted to the theme. Its
 * background colour and transparency come from the same AppState settings the larger widget uses.
 * OnUpdate starts the motion service if it is not running, builds the views through GenerateViews
 * and RegisterClicks, and pushes them to every instance. ClearMemory then detaches and recycles
 * the icon bitmap.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;
using Java.Lang;

namespace ActivityTracker.Interface
{
    [BroadcastReceiver(Label = "ActivityTrackerWidget")]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/appwidgetprovidersmall")]

    public class WidgetSimple : AppWidgetProvider
    {
        Color textColor;

        RemoteViews widgetView;

        // GenerateViews sets this and ClearMemory recycles it, so the two must run in that order.
        Bitmap bitmap;

        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            // The service is started only when it is absent. Android 8 (API 26) and later need
            // StartForegroundService for this start.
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

            // The update goes by ComponentName, so every instance of this provider gets the same
            // views. The call has no try/catch, so an exception here means ClearMemory is not
            // reached.
            ComponentName thisWidget = new ComponentName(context, Class.FromType(typeof(WidgetSimple)).Name);
            appWidgetManager.UpdateAppWidget(thisWidget, BuildRemoteViews(context, appWidgetIds));
            ClearMemory();
        }

        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);
        }

        private RemoteViews BuildRemoteViews(Context context, int[] appWidgetIds)
        {
            GenerateViews(context);
            RegisterClicks(context, appWidgetIds, widgetView);
            return widgetView;
        }

        private void GenerateViews(Context context)
        {
            int[] appTransparencyValues = new int[] { 10, 30, 50, 70, 90 };
            // The setting is an index from 0 to 4 into appTransparencyValues. Stored values from 5
            // to 100 are treated as percentages, bucketed by range and written back. For example,
            // 75 becomes 3, which is 70 %.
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

            // The opacity byte is 255 minus the transparency share. Bucket 3 gives 255 − 178 = 77,
            // which is hex 4D, so the light-theme background is #4DFFFFFF.
            int Alpha = 255 - (int)((appTransparencyValues[selectedTransparencyIndex] / 100f) * 255);
            string clockBackgroundColor = "#" + Alpha.ToString("X") + "262626"; //Dark

            textColor = Color.White;

            if (AppState.Get.TodayWidgetTheme == 1)//Light
            {
                clockBackgroundColor = "#" + Alpha.ToString("X") + "FFFFFF";
                textColor = Color.Black;
            }

            BitmapFactory.Options options = new BitmapFactory.Options();
            options.InScaled = false;

            // The icon is decoded without density scaling, then copied as a mutable ARGB_8888
            // bitmap, because a Canvas can draw only into a mutable bitmap.
            Bitmap bitmapOriginal = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.shoe_icon, options);
            bitmap = bitmapOriginal.Copy(Bitmap.Config.Argb8888, true);

            Canvas canvas = new Canvas(bitmap);

            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.FilterBitmap = true;
            paint.Dither = true;

            paint.SetColorFilter(new PorterDuffColorFilter(textColor, PorterDuff.Mode.Multiply));

            // This draws the bitmap onto itself through the Multiply filter, which tints the shoe
            // towards the text colour. White leaves it unchanged, and the light theme turns it
            // black.
            canvas.DrawBitmap(bitmap, 0, 0, paint);
            widgetView = new RemoteViews(context.PackageName, Resource.Layout.simple_widget);

            widgetView.SetInt(Resource.Id.wrappingLayout, "setBackgroundColor", Color.ParseColor(clockBackgroundColor));
            widgetView.SetImageViewBitmap(Resource.Id.clockView, bitmap);
            // 60 / (4 / ScaledDensity) equals 15 × ScaledDensity, so ScaledDensity 3 gives 45 sp.
            // The result is truncated to an int.
            widgetView.SetTextViewTextSize(Resource.Id.stepsText, (int)ComplexUnitType.Sp, (int)(60f / (4f / context.Resources.DisplayMetrics.ScaledDensity)));
            widgetView.SetTextViewText(Resource.Id.stepsText, Toolkit.FormatNumberByRegion(context,AppState.Get.TodayStepsCount,0).ToString());
            widgetView.SetTextColor(Resource.Id.stepsText, textColor);
        }

        private void RegisterClicks(Context context, int[] appWidgetIds, RemoteViews widgetView)
        {
            Intent intent = new Intent(context, typeof(ActivitySplashScreen));
            //Check change in Android Manifest also
            intent.AddCategory("android.intent.category.LAUNCHER");
            intent.SetAction("android.intent.action.MAIN");
            intent.SetFlags(ActivityFlags.NewTask);
            // The tap target matches the larger widget: the splash activity opened as a new task,
            // with the launcher action and category.
            PendingIntent pendingIntent = PendingIntent.GetActivity(context, 0, intent, 0);
            widgetView.SetOnClickPendingIntent(Resource.Id.wrappingLayout, pendingIntent);
        }

        private void ClearMemory()
        {
            // The icon is detached from the view before it is recycled. This reads the field that
            // GenerateViews set.
            widgetView.SetImageViewBitmap(Resource.Id.clockView, null);
            bitmap.Recycle();

        }
    }
}
