/*
 * Builds and posts the app's Android notifications: the ongoing step-count notification, one-off
 * daily, daily-progress and weekly alerts, and an in-app weekly overview alert. The constructor
 * caches the notification manager, the default notification sound and icons cut from a tile sheet.
 * Create chooses texts, colors and, on Android O and later, a channel from CreateChannelId, all
 * driven by AppState settings, and either posts the result or leaves it in CurrentNotification for
 * the caller to start its service in the foreground. ShowLastWeekOverview shows its alert once
 * after each week start, using a last-shown time kept in AppState.
 */
using System;

using ActivityTracker.Interface;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Java.Interop;

using Math = System.Math;

using Android.Support.V4.App;

namespace ActivityTracker.Engine
{
    class Notifications
    {
        //STATICS
        public static readonly int ONGOING_NOTIFICATION_ID = 1;
        /// <summary>
        /// Daily, progress and weekly alerts all post under this id, so each new alert replaces the
        /// previous one. The weekly id is not used.
        /// </summary>
        public static readonly int DAILY_NOTIFICATION_ID = 2;
        public static readonly int WEEKLY_NOTIFICATION_ID = 3;

        private Context context;
        /// <summary>
        /// Whatever Create built last; an alert call replaces the ongoing notification here too.
        /// </summary>
        private Notification notification;
        private NotificationManager notificationManager;
        private Android.Net.Uri notificationSound;
        private AudioAttributes audioAttributes;

        /// <summary>
        /// Create resyncs this from AppState before building; it picks the badge channel for the
        /// ongoing notification only.
        /// </summary>
        private bool showBadge;

        private Bitmap iconApp;
        private Bitmap iconSteps;
        private Bitmap iconCalories;
        private Bitmap iconDistance;
        private Bitmap iconTime;

        /// <summary>
        /// A value set here lasts only until the next Create call, which resets the field from
        /// AppState.Get.AppIconBadge.
        /// </summary>
        public bool ShowBadge
        {
            get { return showBadge; }
            set { showBadge = value; }
        }

        //GETTERS-----------
        public int OngoingNotificationId
        {
            get
            {
                return ONGOING_NOTIFICATION_ID;
            }
        }

        /// <summary>
        /// After Create returns true this holds the ongoing notification the caller needs to start
        /// the service.
        /// </summary>
        public Notification CurrentNotification
        {
            get
            {
                return notification;
            }
        }

        // *****

        public Notifications(Context context)
        {
            this.context = context;

            showBadge = AppState.Get.AppIconBadge;
            notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
            // The default notification sound, set directly on alerts before Android O and on the
            // alert channels from O on.
            notificationSound = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
            audioAttributes = new AudioAttributes.Builder().SetUsage(AudioUsageKind.NotificationRingtone).SetContentType(AudioContentType.Sonification)
                .Build();

            // With InScaled off bitmaps keep their stored pixel size instead of being scaled to
            // the density, so the tile arithmetic below matches the sheet's pixels.
            BitmapFactory.Options opt = new BitmapFactory.Options();
            opt.InScaled = false;

            float displayDensity = context.Resources.DisplayMetrics.Density;
            // Tile edge is 35 pixels times the density rounded to a whole number: 2.75 gives 3 and
            // 105 pixels, 1.5 gives 2 and 70. Math.Round rounds halves to even, so 2.5 gives 2.
            float tileSize = 35 * (int)Math.Round(displayDensity);
            Bitmap icons = Toolkit.GetIconsMainBitmap(context, opt, biggestSize: false);

            iconApp = BitmapFactory.DecodeResource(context.Resources, Resource.Mipmap.ic_launcher, opt);
            // Four square tiles are cut from the top row, left to right: steps, calories,
            // distance, time. The sheet must be at least four tiles wide and one high, or
            // CreateBitmap throws.
            iconSteps = Bitmap.CreateBitmap(icons, (int)(0 * tileSize), (int)(0 * tileSize), (int)tileSize, (int)tileSize);
            iconCalories = Bitmap.CreateBitmap(icons, (int)(1 * tileSize), (int)(0 * tileSize), (int)tileSize, (int)tileSize);
            iconDistance = Bitmap.CreateBitmap(icons, (int)(2 * tileSize), (int)(0 * tileSize), (int)tileSize, (int)tileSize);
            iconTime = Bitmap.CreateBitmap(icons, (int)(3 * tileSize), (int)(0 * tileSize), (int)tileSize, (int)tileSize);
        }

        //PUBLIC METHODS
        public bool Create(bool isRunning, int todaySteps, int yesterdaySteps,
            NotificationTypes notificationType = NotificationTypes.Ongoing, GoalReachedTypes goalReachType = GoalReachedTypes.GoalReached)
        {
            // Alerts are posted at once and give false; the ongoing notification is posted and
            // gives false when isRunning is true, and otherwise is only built and gives true.
            string stepsString = context.Resources.GetString(Resource.String.steps);

            string mainText = $"{context.Resources.GetString(Resource.String.today_)}: {todaySteps} {stepsString.ToLower()}";
            string subText = "";

            // The yesterday line appears only when more than one day record exists.
            if (AppState.Get.DaysArray.Count > 1)
                subText = $"{context.Resources.GetString(Resource.String.yesterday)}: {yesterdaySteps} {stepsString.ToLower()}";

            if (showBadge != AppState.Get.AppIconBadge)
                showBadge = AppState.Get.AppIconBadge;

            if (notificationType != NotificationTypes.Ongoing)
            {
                // Daily gets the daily-stats text and every other alert type the weekly-stats
                // text, which DailyProgress then replaces with the goal-reached or almost-there
                // text.
                subText = context.Resources.GetString(notificationType == NotificationTypes.Daily ? Resource.String.your_daily_stats : Resource.String.your_weekly_stats);

                if (notificationType == NotificationTypes.DailyProgress)
                    subText = context.Resources.GetString(goalReachType == GoalReachedTypes.GoalReached ? Resource.String.you_reached_your_daily_goal : Resource.String.years_almost_there);

                // From Android O on the sound comes from the channel, so only the older branch
                // sets it on the notification itself.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    // Alerts carry no title, only the text above shown in full through
                    // BigTextStyle, and are not ongoing, so the user can dismiss them.
                    notification = new NotificationCompat.Builder(context, channelId: CreateChannelId(notificationManager, notificationType))
                        .SetContentText(subText)
                        .SetStyle(new NotificationCompat.BigTextStyle().BigText(subText))
                        .SetSmallIcon(Resource.Mipmap.ic_notification)
                        .SetContentIntent(CreateActivityMainIntent())
                        .SetOngoing(false)
                        .SetCategory(Notification.CategoryService)
                        .Build();
                }
                else
                {
                    notification = new NotificationCompat.Builder(context)
                        .SetContentText(subText)
                        .SetStyle(new NotificationCompat.BigTextStyle().BigText(subText))
                        .SetSmallIcon(Resource.Mipmap.ic_notification)
                        .SetContentIntent(CreateActivityMainIntent())
                        .SetOngoing(false)
                        .SetCategory(Notification.CategoryService)
                        .SetSound(notificationSound)
                        .Build();
                }

                notificationManager.Notify(DAILY_NOTIFICATION_ID, notification);


                return false;
            }
            else
            {
                // The custom layout has three stat slots: the left one always shows today's steps,
                // the middle and right ones the stats chosen in AppState.
                RemoteViews notificationLayout = new RemoteViews(context.PackageName, Resource.Layout.NotificationView);

                // Default colors are white values and gray labels on a black background.
                int primaryColor = (int)Android.Graphics.Color.White;
                int secondaryColor = (int)Android.Graphics.Color.Gray;
                int bgColor = (int)Android.Graphics.Color.Black;


                // Theme 1 means black values on an almost white background and takes precedence
                // over the system theme flag; labels stay gray.
                if (AppState.Get.MainNotifTheme == 1)
                {
                    primaryColor = (int)Android.Graphics.Color.Black;
                    bgColor = (int)new Android.Graphics.Color(red: 255, green: 255, blue: 254);
                }
                else if (AppState.Get.MainNotifSystemTheme)
                {
                    // The system theme reads text colors from the context theme: the normal
                    // attributes above Android M and the inverse ones on M and below.
                    primaryColor = Build.VERSION.SdkInt > BuildVersionCodes.M ? GetAttributeColor(Android.Resource.Attribute.TextColorPrimary) : GetAttributeColor(Android.Resource.Attribute.TextColorPrimaryInverse);
                    secondaryColor = Build.VERSION.SdkInt > BuildVersionCodes.M ? GetAttributeColor(Android.Resource.Attribute.TextColorSecondary) : GetAttributeColor(Android.Resource.Attribute.TextColorSecondaryInverse);
                }

                // Text only skips filling the layout, and the builders below then leave it out.
                if (!AppState.Get.MainNotifTextOnly)
                {
                    // With the system theme the layout keeps its own background.
                    if (!AppState.Get.MainNotifSystemTheme)
                    {
                        notificationLayout.SetInt(Resource.Id.notificationLayout, "setBackgroundColor", bgColor);
                    }

                    notificationLayout.SetImageViewBitmap(Resource.Id.imvNotificationImage, iconApp);
                    notificationLayout.SetImageViewBitmap(Resource.Id.imvNotifLeftStatImage, iconSteps);
                    notificationLayout.SetInt(Resource.Id.imvNotifLeftStatImage, "setColorFilter", primaryColor);
                    notificationLayout.SetTextViewText(Resource.Id.tvNotifLeftStat, Toolkit.FormatNumberByRegion(context, todaySteps));
                    notificationLayout.SetInt(Resource.Id.tvNotifLeftStat, "setTextColor", primaryColor);
                    notificationLayout.SetTextViewText(Resource.Id.tvNotifLeftStatLabel, "STEPS");
                    notificationLayout.SetInt(Resource.Id.tvNotifLeftStatLabel, "setTextColor", secondaryColor);

                    GenerateStat(notificationLayout, leftStat: true, primaryColor: primaryColor, secondaryColor: secondaryColor);
                    GenerateStat(notificationLayout, leftStat: false, primaryColor: primaryColor, secondaryColor: secondaryColor);
                }


                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    if (!AppState.Get.MainNotifTextOnly)
                    {
                        // SetNumber gets today's steps in whole hundreds, so 4567 steps give 45.
                        notification = new NotificationCompat.Builder(context, channelId: CreateChannelId(notificationManager, NotificationTypes.Ongoing))
                             .SetContentTitle(mainText)
                             .SetContentText(subText)
                             .SetSmallIcon(Resource.Mipmap.ic_notification)
                             .SetContentIntent(CreateActivityMainIntent())
                             .SetOngoing(true)
                             .SetCategory(Notification.CategoryService)
                             .SetNumber(todaySteps / 100)
                             .SetCustomContentView(notificationLayout)
                             .Build();
                    }
                    else
                    {
                        notification = new NotificationCompat.Builder(context, channelId: CreateChannelId(notificationManager, NotificationTypes.Ongoing))
                             .SetContentTitle(mainText)
                             .SetContentText(subText)
                             .SetSmallIcon(Resource.Mipmap.ic_notification)
                             .SetContentIntent(CreateActivityMainIntent())
                             .SetOngoing(true)
                             .SetCategory(Notification.CategoryService)
                             .SetNumber(todaySteps / 100)
                             .Build();
                    }



                }
                else
                {
                    if (!AppState.Get.MainNotifTextOnly)
                    {
                        notification = new NotificationCompat.Builder(context)
                            .SetCustomContentView(notificationLayout)
                            .SetContentTitle(mainText)
                            .SetContentText(subText)
                            .SetSmallIcon(Resource.Mipmap.ic_notification)
                            .SetContentIntent(CreateActivityMainIntent())
                            .SetOngoing(true)
                            .SetCategory(Notification.CategoryService)
                            .SetNumber(todaySteps / 100)
                            .Build();
                    }
                    else
                    {
                        notification = new NotificationCompat.Builder(context)
                            .SetContentTitle(mainText)
                            .SetContentText(subText)
                            .SetSmallIcon(Resource.Mipmap.ic_notification)
                            .SetContentIntent(CreateActivityMainIntent())
                            .SetOngoing(true)
                            .SetCategory(Notification.CategoryService)
                            .SetNumber(todaySteps / 100)
                            .Build();
                    }

                }



                // Returns true when the service is not running yet, so the caller can start it in
                // the foreground using CurrentNotification rather than posting it here.
                if (isRunning)
                {
                    // Reposted under the same id, so the shown ongoing notification is updated in
                    // place.
                    notificationManager.Notify(ONGOING_NOTIFICATION_ID, notification);

                    return false;
                }
                else
                    return true;
            }
        }


        //PRIVATE METHODS
        private string CreateChannelId(NotificationManager manager, NotificationTypes notificationType = NotificationTypes.Ongoing)
        {
            // Returns a channel id after creating or refreshing that channel. By default it is the
            // low-importance, no-badge channel; the ongoing type with showBadge takes a badge
            // channel, and Daily, DailyProgress and Weekly each take their own high-importance
            // channel. Only reached on Android O and later.
            string channelName = "Notification";
            string channelId = "com.zenmezo.ActivityTracker.MotionService.NotificationWithoutBadge";
            NotificationImportance channelImportance = NotificationImportance.Low;
            NotificationVisibility channelVisibility = NotificationVisibility.Public;
            bool channelShowBadge = false;

            if (notificationType == NotificationTypes.Ongoing && showBadge)
            {
                channelName = "NotificationWithBadge";
                channelId = "com.zenmezo.ActivityTracker.MotionService.NotificationWithBadge";
                channelImportance = NotificationImportance.Low;
                channelVisibility = NotificationVisibility.Public;
                channelShowBadge = showBadge;
            }

            if (notificationType == NotificationTypes.Daily)
            {
                channelName = "Daily Notification";
                channelId = "com.zenmezo.ActivityTracker.MotionService.DailyNotification";
                channelImportance = NotificationImportance.High;
                channelVisibility = NotificationVisibility.Public;
                channelShowBadge = false;
            }

            if (notificationType == NotificationTypes.DailyProgress)
            {
                channelName = "Daily Progress";
                channelId = "com.zenmezo.ActivityTracker.MotionService.DailyProgress";
                channelImportance = NotificationImportance.High;
                channelVisibility = NotificationVisibility.Public;
                channelShowBadge = false;
            }

            if (notificationType == NotificationTypes.Weekly)
            {
                channelName = "Weekly Notification";
                channelId = "com.zenmezo.ActivityTracker.MotionService.WeeklyNotification";
                channelImportance = NotificationImportance.High;
                channelVisibility = NotificationVisibility.Public;
                channelShowBadge = false;
            }

            // Create the notification channel
            NotificationChannel channel = new NotificationChannel(channelId, channelName, channelImportance);
            channel.Importance = channelImportance;
            channel.LockscreenVisibility = channelVisibility;
            channel.SetShowBadge(channelShowBadge);

            // Only alert channels get the cached sound with sonification attributes; the ongoing
            // channels keep the default.
            if (notificationType != NotificationTypes.Ongoing)
                channel.SetSound(notificationSound, audioAttributes);

            // Android keeps an existing channel's importance and sound when the same id is created
            // again, so changing those values here does not reach a device that already has the
            // channel; the badge switch works because it changes the id.
            manager.CreateNotificationChannel(channel);

            return channelId;
        }

        /// <summary>
        /// Fills the middle slot when leftStat is true and the right slot otherwise, from the stat
        /// number in AppState: 0 calories, 1 distance, 2 active time. Any other number leaves text
        /// and label empty under the calories icon. Values come from AppState's today figures, not
        /// from Create's todaySteps argument.
        /// </summary>
        private void GenerateStat(RemoteViews notificationLayout, bool leftStat, int primaryColor, int secondaryColor)
        {

            int stat = leftStat ? AppState.Get.MainNotifLeftStat : AppState.Get.MainNotifRightStat;
            string statLabel = "";
            string statText = "";
            Bitmap icon = iconCalories;

            switch (stat)
            {
                case 0:
                    statText = Toolkit.FormatNumberByRegion(context, (int)Math.Round(Toolkit.CaloriesFromSteps(AppState.Get.TodayStepsCount)));
                    statLabel = "KCAL";
                    break;

                case 1:
                    // Distance is rounded to one decimal and shown with one decimal place; the
                    // label is KM in metric mode and the localized miles word in upper case
                    // otherwise.
                    statText = Toolkit.FormatNumberByRegion(context, (float)Math.Round(Toolkit.DistanceFromSteps(AppState.Get.TodayStepsCount), 1), 1);
                    icon = iconDistance;

                    statLabel = AppState.Get.MetricSystem ? "KM" : context.Resources.GetString(Resource.String.miles).ToUpper();
                    break;

                case 2:
                    statText = Toolkit.FormatNumberByRegion(context, (int)Math.Round(AppState.Get.TodayActiveTime));
                    statLabel = "MIN";
                    icon = iconTime;
                    break;

            }

            if (leftStat)
            {
                notificationLayout.SetImageViewBitmap(Resource.Id.imvNotifMiddleStatImage, icon);
                notificationLayout.SetInt(Resource.Id.imvNotifMiddleStatImage, "setColorFilter", primaryColor);
                notificationLayout.SetTextViewText(Resource.Id.tvNotifMiddleStat, statText);
                notificationLayout.SetInt(Resource.Id.tvNotifMiddleStat, "setTextColor", primaryColor);
                notificationLayout.SetTextViewText(Resource.Id.tvNotifMiddleStatLabel, statLabel);
                notificationLayout.SetInt(Resource.Id.tvNotifMiddleStatLabel, "setTextColor", secondaryColor);
            }
            else
            {
                notificationLayout.SetImageViewBitmap(Resource.Id.imvNotifRightStatImage, icon);
                notificationLayout.SetInt(Resource.Id.imvNotifRightStatImage, "setColorFilter", primaryColor);
                notificationLayout.SetTextViewText(Resource.Id.tvNotifRightStat, statText);
                notificationLayout.SetInt(Resource.Id.tvNotifRightStat, "setTextColor", primaryColor);
                notificationLayout.SetTextViewText(Resource.Id.tvNotifRightStatLabel, statLabel);
                notificationLayout.SetInt(Resource.Id.tvNotifRightStatLabel, "setTextColor", secondaryColor);
            }
        }

        /// <summary>
        /// Resolves the attribute in the current theme, passes the resolved value's Data as the
        /// style to ObtainStyledAttributes and reads the same attribute from it. If no color is
        /// found the default -1 comes back, which as an ARGB value is opaque white.
        /// </summary>
        private int GetAttributeColor(int colorAttr)
        {
            TypedValue typedValue = new TypedValue();
            context.Theme.ResolveAttribute(colorAttr, typedValue, true);

            Android.Content.Res.TypedArray arr = context.ObtainStyledAttributes(typedValue.Data, new int[] { colorAttr });
            int color = arr.GetColor(0, -1);
            arr.Recycle();

            return color;
        }

        /// <summary>
        /// Every notification opens the splash screen as a main launcher entry in a new task; with
        /// request code 0 and UpdateCurrent each call yields the same PendingIntent, updated in
        /// place.
        /// </summary>
        private PendingIntent CreateActivityMainIntent()
        {
            var intent = new Intent(context, typeof(ActivitySplashScreen));
            intent.AddCategory(Intent.CategoryLauncher);
            intent.SetAction(Intent.ActionMain);
            intent.SetFlags(ActivityFlags.NewTask);
            var pendingIntent = PendingIntent.GetActivity(context, 0, intent, PendingIntentFlags.UpdateCurrent);

            return pendingIntent;
        }

        /// <summary>
        /// Needs at least 14 day records and the setting on; the handler runs if the user picks the
        /// more-info action.
        /// </summary>
        public void ShowLastWeekOverview(Action weeklyActivityHandler)
        {
            if (AppState.Get.DaysArray.Count < 14) return;
            if (!AppState.Get.WeeklyOverviewNotification) return;

            // An empty stored value means never shown, so 1970 serves as a baseline every week
            // start is later than; a stored value is parsed with the current culture.
            DateTime lastShownDate = AppState.Get.WeeklyOverviewLastShownDate == "" ? new DateTime(1970, 1, 1) : Convert.ToDateTime(AppState.Get.WeeklyOverviewLastShownDate);

            Toolkit.Log($"AppState.Get.WeeklyOverviewLastShownDate: {AppState.Get.WeeklyOverviewLastShownDate}");
            Toolkit.Log($"lastShownDate: {lastShownDate}");

            var ci = System.Threading.Thread.CurrentThread.CurrentCulture;
            DayOfWeek fdow = ci.DateTimeFormat.FirstDayOfWeek;
            // Finds the first day of the current week under the current culture, at 10:00. The
            // overview shows once after that time, provided it has not been shown since. A weekday
            // before the culture's first wraps round, so Sunday in a Monday-first week goes back 6.
            DateTime lastWeekDay = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek - (int)fdow + 7) % 7)).AddHours(10);

            Toolkit.Log($"firstDayOfWeek: {fdow}");

            // Shows only if this week's start is later than the last showing and has already
            // passed. The stored time is cut to the hour, so a showing at 10:30 on the start day
            // is stored as 10:00, compares equal, and does not repeat.
            if (DateTime.Compare(lastWeekDay, lastShownDate) > 0 && DateTime.Compare(DateTime.Now, lastWeekDay) > 0)
            {
                string title = context.Resources.GetString(Resource.String.your_last_week_overview);
                CustomAlert alert = new CustomAlert(context, title, "", CustomAlertTypes.WeeklyOverview);
                // Reads the entry at index 1 of WeeksArray, so at least two week records must
                // exist.
                alert.StepsCount = AppState.Get.WeeksArray[1].steps;
                // Percent of the weekly target, rounded: 52500 of 70000 steps gives 75.
                alert.PercentOfGoal = (int)Math.Round(((float)AppState.Get.WeeksArray[1].steps / (float)AppState.Get.TargetWeeklySteps) * 100);
                alert.AddAction(context.Resources.GetString(Resource.String.see_more_info), weeklyActivityHandler);
                // Not now carries an empty action.
                alert.AddAction(context.Resources.GetString(Resource.String.not_now), () => { });
                alert.Show();

                DateTime today = DateTime.Now;
                // Stored cut to the hour in the year-month-day hour:00 form, which
                // Convert.ToDateTime reads back above.
                AppState.Get.WeeklyOverviewLastShownDate = $"{today.Year}-{today.Month.ToString("D2")}-{today.Day.ToString("D2")} {today.Hour.ToString("D2")}:00";
            }

        }


    }
}
