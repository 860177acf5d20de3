/*
 * Builds one page of the settings UI as a preference fragment. The host sets ScreenId,
 * InitialDeviceLocale, IconsBitmap and NotifyParentSettingsChanged. OnCreatePreferences then picks
 * a Generate*Layout method by comparing ScreenId with the ids held by a SettingsScreens instance.
 * Each layout method fills SettingsCategory groups with ActivitySettingsPref rows, giving every
 * row the shared icon bitmap and a callback. Value callbacks parse the new value, write it into
 * the AppState.Get singleton, send a named broadcast and, on some pages, call the parent delegate.
 * Navigation rows raise OnNewPageRequest, and action rows pass a FunctionCall to the parent.
 */
using System;
using Android.OS;
using Android.Util;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.V7.Preferences;
using Android.Support.V4.App;
using Android.Graphics;
using System.Globalization;
using Android.Support.V7.App;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using ActivityTracker.Business;
using System.Timers;
using Android.Net;
using Android.Media;
using Android.Hardware;
using ActivityTracker.Droid;
using Android.Animation;
using Android.Widget;

namespace ActivityTracker.Interface
{
    /// <summary>
    /// Each instance builds one page. It keeps no setting values of its own; every row takes its
    /// starting value from AppState.Get at the moment the page is built.
    /// </summary>
    public class SettingsScreen : PreferenceFragmentCompat
    {
        /// <summary>
        /// Created anew in every OnCreatePreferences call from the attached activity. Its screen-id
        /// properties decide which layout is built and which target id a navigation row sends.
        /// </summary>
        private SettingsScreens settingsScreens;

        /// <summary>
        /// Compared with the current UI language's two-letter code in OnCreatePreferences. A
        /// mismatch makes the fragment remove itself, so the host has to set this before the
        /// preferences are created.
        /// </summary>
        private string initialDeviceLocale = "";
        /// <summary>
        /// Chooses the page to build. It is read only in OnCreatePreferences, so changing it
        /// afterwards does not rebuild the screen.
        /// </summary>
        private int screenId;
        /// <summary>
        /// Passed unchanged to every ActivitySettingsPref, together with the pair of integers given
        /// in each constructor call.
        /// </summary>
        private Bitmap iconsBitmap;
        /// <summary>
        /// Callback into the host. The Generate methods reach it either through the
        /// NotifyParentSettingsChanged property or through this field directly, and both refer to
        /// the same delegate.
        /// </summary>
        private Action<ActivitySettings.FunctionCall> notifyParentSettingsChanged;

        /// <summary>
        /// Raised by navigation rows with the target screen id as a string, the id of the row that
        /// was clicked, and an empty third argument. Showing the new page is left to the handler.
        /// </summary>
        public event RequestPageChangeEventHandler OnNewPageRequest;

        public delegate void RequestPageChangeEventHandler(object sender, Toolkit.CustomEventArgs e);

        /// <summary>
        /// Plain accessor. Like the other three properties below, it is only read while the
        /// preferences are being built, so it must be set before then.
        /// </summary>
        public int ScreenId 
        {
            get 
            {
                return screenId;
            }
            set 
            {
                screenId = value;
            }
        }

        public string InitialDeviceLocale
        {
            get
            {
                return initialDeviceLocale;
            }
            set
            {
                initialDeviceLocale = value;
            }
        }

        public Bitmap IconsBitmap
        {
            get
            {
                return iconsBitmap;
            }
            set
            {
                iconsBitmap = value;
            }
        }

        public Action<ActivitySettings.FunctionCall> NotifyParentSettingsChanged
        {
            get
            {
                return notifyParentSettingsChanged;
            }
            set
            {
                notifyParentSettingsChanged = value;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Called by the preference framework to build the page. It first replaces PreferenceScreen
        /// with an empty screen made for the activity, so each layout method adds its rows to a
        /// blank tree.
        /// </summary>
        public override void OnCreatePreferences(Bundle savedInstanceState, string rootKey)
        {
            PreferenceScreen = PreferenceManager.CreatePreferenceScreen(Activity);

            // Needs the attached Activity, which is available by the time the framework calls this
            // method.
            settingsScreens = new SettingsScreens(Activity);

            // Exact string comparison. For example, an InitialDeviceLocale of "en" with the device
            // now set to German ("de") removes this fragment through a committed transaction and
            // returns before any rows are added.
            if (initialDeviceLocale != CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                Android.Support.V4.App.FragmentTransaction transaction = Activity.SupportFragmentManager.BeginTransaction();
                transaction.Remove(this);
                transaction.Commit();

                // Returning here leaves only the empty PreferenceScreen created above.
                return;
            }

            // The ids are tested with separate ifs, not else-if. A ScreenId that matches none of
            // them leaves the page with no rows.
            if (screenId == settingsScreens.MainScreenId)
            {
                GenerateHomeScreenLayout(Activity, PreferenceScreen);
            }
            if (screenId == settingsScreens.PersonalProfileScreenId)
            {
                GenerateProfileScreenLayout(Activity, PreferenceScreen);
            }
            if (screenId == settingsScreens.NotificationsScreenId)
            {
                GenerateNotificationsLayout(Activity, PreferenceScreen);
            }
            if (screenId == settingsScreens.MainNotificationScreenId)
            {
                GenerateMainNotificationLayout(Activity, PreferenceScreen);
            }
            if (screenId == settingsScreens.TodayWidgetScreenId)
            {
                GenerateTodayWidgetLayout(Activity, PreferenceScreen);
            }
            if (screenId == settingsScreens.WatchAppScreenId)
            {
                GenerateWatchAppLayout(Activity, PreferenceScreen);
            }
            if (screenId == settingsScreens.DataManagementScreenId)
            {
                GenerateDataManagementLayout(Activity, PreferenceScreen);
            }
        }

        /// <summary>
        /// Runs after the list view exists. SetDivider(null) removes the separator lines the
        /// fragment would otherwise draw between rows.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            SetDivider(null);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        /// <summary>
        /// Builds the top-level page in three categories: appearance, misc and help. Rows appear in
        /// the order they are added, and the sensor-sensitivity row is only added under a
        /// condition.
        /// </summary>
        private void GenerateHomeScreenLayout(Activity activity, PreferenceScreen preferenceScreen)
        {
            // Each category is added to the screen before any rows are added to it; every layout
            // method below follows the same order.
            var catAppearance = new SettingsCategory(activity)
            {
                Title = Resources.GetString(Resource.String.settings_inner_heading_appearance)
            };
            preferenceScreen.AddPreference(catAppearance);
            // Step-goal picker. It is read from AppState.Get.TargetWeeklySteps and writes back to
            // that same property.
            catAppearance.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.DailyGoal,
                    Resources.GetString(Resource.String.settings_title_daily_step_goal),
                    Resources.GetString(Resource.String.settings_description_daily_step_goal),
                    iconsBitmap,
                    0, 2,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.TargetWeeklySteps,
                    new Action<object>((obj) =>
                    {
                        // The picker reports its value as an object. ToString and then int.Parse
                        // turn it into the stored integer, so a reported 8000 is stored as 8000;
                        // text that is not an integer makes int.Parse throw.
                        var newValue = obj.ToString();
                        AppState.Get.TargetWeeklySteps = int.Parse(newValue);

                        // Announces the change under the "WidgetSetting" action. The parent
                        // callback then runs with FunctionCall.None, while the action rows further
                        // down pass a specific FunctionCall instead.
                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                        NotifyParentSettingsChanged(ActivitySettings.FunctionCall.None);
                    })
                    ));
            // Two-segment units control. Its starting position is MetricSystem converted by
            // ConverBoolToFloat, and the metric and imperial labels fill the two label slots.
            catAppearance.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.MetricsSystem,
                    Resources.GetString(Resource.String.settings_title_units),
                    "",
                    iconsBitmap,
                    1, 2,
                    ActivitySettings.SettingsType.SegmentControl,
                    Resources.GetString(Resource.String.settings_value_units_metric),
                    Resources.GetString(Resource.String.settings_value_units_imperial),
                    Toolkit.ConverBoolToFloat(AppState.Get.MetricSystem),
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        // Only a parsed value of 1 sets MetricSystem to true. Any other integer,
                        // such as 0, sets it to false.
                        AppState.Get.MetricSystem = (int.Parse(newValue) == 1);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                        NotifyParentSettingsChanged(ActivitySettings.FunctionCall.None);
                    })
                    ));
            // Button rows carry a value of 0 and no segment labels. Clicking this one raises
            // OnNewPageRequest with the personal-profile screen id.
            catAppearance.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.PersonalProfile,
                    Resources.GetString(Resource.String.settings_title_personal_profile),
                    Resources.GetString(Resource.String.settings_description_personal_profile),
                    iconsBitmap,
                    0, 5,
                    ActivitySettings.SettingsType.Button,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        // The screen id is sent as a string together with this row's own setting
                        // id. The page change itself happens in the event's handler.
                        OnNewPageRequest.Invoke(this, new Toolkit.CustomEventArgs(settingsScreens.PersonalProfileScreenId.ToString(), (int)SettingsIds.PersonalProfile, ""));
                    })
                    ));
            catAppearance.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.Notifications,
                    Resources.GetString(Resource.String.settings_title_reminders),
                    "",
                    iconsBitmap,
                    6, 2,
                    ActivitySettings.SettingsType.Button,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        OnNewPageRequest.Invoke(this, new Toolkit.CustomEventArgs(settingsScreens.NotificationsScreenId.ToString(), (int)SettingsIds.Notifications, ""));
                    })
                    ));
            // The sensitivity row is shown when no step counter is reported as available, or when
            // UseAccelerometer is on. If the step counter is available and the accelerometer is
            // off, the row is left out.
            if (!AppState.Get.IsStepCounterAvailable || AppState.Get.UseAccelerometer)
            {
                catAppearance.AddPreference(
                    new ActivitySettingsPref(
                        activity,
                        (int)SettingsIds.AccelerometerSensitivity,
                        Resources.GetString(Resource.String.settings_title_sensor_sensitivity),
                        Resources.GetString(Resource.String.settings_description_sensor_sensitivity),
                        iconsBitmap,
                        7, 1,
                        ActivitySettings.SettingsType.ValuePicker,
                        "",
                        "",
                        AppState.Get.AccelerometerSensitivity,
                        new Action<object>((obj) =>
                        {
                            var newValue = obj.ToString();
                            AppState.Get.AccelerometerSensitivity = int.Parse(newValue);

                            // Uses its own "AccelerometerSensitivitySetting" action rather than
                            // "WidgetSetting", so only receivers registered for that action hear
                            // about the new sensitivity.
                            Activity.SendBroadcast(new Intent("AccelerometerSensitivitySetting"));
                            NotifyParentSettingsChanged(ActivitySettings.FunctionCall.None);
                        })
                        ));
            }
            // Opens the page built by GenerateMainNotificationLayout. It passes the same icon
            // integers as the reminders row above.
            catAppearance.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.NotificationsMenu,
                    Resources.GetString(Resource.String.settings_title_notification_tile),
                    "",
                    iconsBitmap,
                    6, 2,
                    ActivitySettings.SettingsType.Button,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        OnNewPageRequest.Invoke(this, new Toolkit.CustomEventArgs(settingsScreens.MainNotificationScreenId.ToString(), (int)SettingsIds.NotificationsMenu, ""));
                    })
                    ));
            // Opens the page built by GenerateTodayWidgetLayout.
            catAppearance.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.WidgetsMenu,
                    Resources.GetString(Resource.String.settings_title_widgets),
                    "",
                    iconsBitmap,
                    0, 6,
                    ActivitySettings.SettingsType.Button,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        OnNewPageRequest.Invoke(this, new Toolkit.CustomEventArgs(settingsScreens.TodayWidgetScreenId.ToString(), (int)SettingsIds.WidgetsMenu, ""));
                    })
                    ));

            // Misc category. Neither row here stores a value: one passes a request to the parent
            // callback, and the other raises a page change.
            var catMisc = new SettingsCategory(activity)
            {
                Title = Resources.GetString(Resource.String.settings_inner_headline_misc)
            };
            preferenceScreen.AddPreference(catMisc);

            catMisc.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.ImportFromGoogleFit,
                    Resources.GetString(Resource.String.settings_title_import_from_google),
                    Resources.GetString(Resource.String.settings_description_import_from_google),
                    iconsBitmap,
                    1, 5,
                    ActivitySettings.SettingsType.Empty,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        // Stores nothing itself; it hands FunctionCall.ImportFromGoogleFit to the
                        // host and leaves the import to it.
                        NotifyParentSettingsChanged(ActivitySettings.FunctionCall.ImportFromGoogleFit);
                    })
                    ));

            catMisc.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.DataManagementMenu,
                    Resources.GetString(Resource.String.settings_title_data_management),
                    "",
                    iconsBitmap,
                    2, 5,
                    ActivitySettings.SettingsType.Button,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        OnNewPageRequest.Invoke(this, new Toolkit.CustomEventArgs(settingsScreens.DataManagementScreenId.ToString(), (int)SettingsIds.DataManagementMenu, ""));
                    })
                    ));

            // Help category. Its rows start activities instead of changing settings.
            var catHelp = new SettingsCategory(activity)
            {
                Title = Resources.GetString(Resource.String.settings_inner_heading_help)
            };
            preferenceScreen.AddPreference(catHelp);

            catHelp.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.Tutorial,
                    Resources.GetString(Resource.String.settings_title_tutorial),
                    "",
                    iconsBitmap,
                    0, 3,
                    ActivitySettings.SettingsType.Empty,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        // Starts ActivityTutorial as a separate activity on top of the settings
                        // host.
                        Intent intent = new Intent(Activity, typeof(ActivityTutorial));
                        Activity.StartActivity(intent);
                    })
                    ));
            catHelp.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.Support,
                    Resources.GetString(Resource.String.settings_title_support),
                    "",
                    iconsBitmap,
                    1, 4,
                    ActivitySettings.SettingsType.Empty,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        var uri = Android.Net.Uri.Parse("https://support.example/help-android.html");
                        // An ActionView intent with a web URI hands the address to whatever app
                        // the system resolves for it.
                        var intent = new Intent(Intent.ActionView, uri);

                        Activity.StartActivity(intent);
                    })
                    ));
            catHelp.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.PrivacyPolicy,
                    Resources.GetString(Resource.String.settings_title_privacy_policy),
                    "",
                    iconsBitmap,
                    2, 4,
                    ActivitySettings.SettingsType.Empty,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        // Same pattern as the support row, pointing at a different page address.
                        var uri = Android.Net.Uri.Parse("https://support.example/privacy-policy.html");
                        var intent = new Intent(Intent.ActionView, uri);

                        Activity.StartActivity(intent);
                    })
                    ));
        }

        /// <summary>
        /// Builds the personal-profile page in one untitled category. Every change on it is written
        /// to AppState.Get, broadcast as "WidgetSetting", and reported to the parent with
        /// FunctionCall.None.
        /// </summary>
        private void GenerateProfileScreenLayout(Activity activity, PreferenceScreen preferenceScreen)
        {
            var cat = new SettingsCategory(activity)
            {
                Title = ""
            };
            preferenceScreen.AddPreference(cat);
            // Gender segment control. The parsed value goes straight into UserSex, which also sets
            // the starting position.
            cat.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.Gender,
                    Resources.GetString(Resource.String.label_settings_gender),
                    "",
                    iconsBitmap,
                    2, 2,
                    ActivitySettings.SettingsType.SegmentControl,
                    Resources.GetString(Resource.String.word_male),
                    Resources.GetString(Resource.String.word_female),
                    AppState.Get.UserSex,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.UserSex = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                        // Calls the field directly. It holds the same delegate as the
                        // NotifyParentSettingsChanged property used on the home page.
                        notifyParentSettingsChanged(ActivitySettings.FunctionCall.None);
                    })
                    ));
            // The weight, height and step-length pickers pass AppState.Get.MetricSystem as an
            // extra final argument. The bool is read once, when the page is built, so a later
            // change of units reaches these rows only after the page is rebuilt.
            cat.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.UserWeight,
                    Resources.GetString(Resource.String.label_settings_weight),
                    "",
                    iconsBitmap,
                    3, 2,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.UserWeight,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        // Converted through Toolkit.ConverStringToFloat rather than int.Parse,
                        // which the integer settings elsewhere on these pages use.
                        AppState.Get.UserWeight = Toolkit.ConverStringToFloat(newValue);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                        notifyParentSettingsChanged(ActivitySettings.FunctionCall.None);
                    }),
                    AppState.Get.MetricSystem
                    ));
            cat.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.UserHeight,
                    Resources.GetString(Resource.String.label_settings_height),
                    "",
                    iconsBitmap,
                    4, 2,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.UserHeight,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        // Height uses the same float conversion as weight before the broadcast and
                        // the parent notification.
                        AppState.Get.UserHeight = Toolkit.ConverStringToFloat(newValue);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                        notifyParentSettingsChanged(ActivitySettings.FunctionCall.None);
                    }),
                    AppState.Get.MetricSystem
                    ));
            cat.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.UserStepLength,
                    Resources.GetString(Resource.String.label_settings_step_length),
                    "",
                    iconsBitmap,
                    3, 5,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.UserStepLength,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        // Step length follows the same path: float conversion, then the
                        // "WidgetSetting" broadcast, then FunctionCall.None to the parent.
                        AppState.Get.UserStepLength = Toolkit.ConverStringToFloat(newValue);


                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                        notifyParentSettingsChanged(ActivitySettings.FunctionCall.None);
                    }),
                    AppState.Get.MetricSystem
                    ));
        }

        /// <summary>
        /// Builds the reminders page of four switches. None of these callbacks calls the parent
        /// delegate; each one only stores its flag and sends a broadcast.
        /// </summary>
        private void GenerateNotificationsLayout(Activity activity, PreferenceScreen preferenceScreen)
        {
            var cat = new SettingsCategory(activity)
            {
                Title = ""
            };
            preferenceScreen.AddPreference(cat);
            // Switch rows start from ConverBoolToFloat of the stored flag. They report their new
            // state as an object whose text is compared with "True".
            cat.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.CountOnAppIcon,
                    Resources.GetString(Resource.String.settings_title_badge_app_icon),
                    Resources.GetString(Resource.String.settings_description_badge_app_icon),
                    iconsBitmap,
                    5, 2,
                    ActivitySettings.SettingsType.Switch,
                    "",
                    "",
                    Toolkit.ConverBoolToFloat(AppState.Get.AppIconBadge),
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        // Exact, case-sensitive match. A true Boolean turns into the text "True",
                        // and any other text, including "true", stores false.
                        AppState.Get.AppIconBadge = (newValue == "True");

                        // The badge flag is announced under "AppMainNotificationSetting", while
                        // the other three switches on this page use "AppNotificationSetting".
                        Activity.SendBroadcast(new Intent("AppMainNotificationSetting"));
                    })
                    ));
            cat.AddPreference(
               new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.DailyReminders,
                    Resources.GetString(Resource.String.settings_title_activity_reminders),
                    Resources.GetString(Resource.String.settings_description_activity_reminders),
                    iconsBitmap,
                    6, 2,
                    ActivitySettings.SettingsType.Switch,
                    "",
                    "",
                    Toolkit.ConverBoolToFloat(AppState.Get.AppNotifications),
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.AppNotifications = (newValue == "True");

                        Activity.SendBroadcast(new Intent("AppNotificationSetting"));
                    })
                    ));
            // The "(PRO)" suffix is added to the localized title in code, so it stays the same in
            // every language.
            cat.AddPreference(
               new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.DailyProgress,
                    Resources.GetString(Resource.String.settings_title_daily_progress) + " (PRO)",
                    Resources.GetString(Resource.String.settings_description_daily_progress),
                    iconsBitmap,
                    6, 2,
                    ActivitySettings.SettingsType.Switch,
                    "",
                    "",
                    Toolkit.ConverBoolToFloat(AppState.Get.DailyProgressNotification),
                    new Action<object>((obj) =>
                    {
                        // Without ProVersion, the purchase dialog is shown and the callback
                        // returns before writing, so DailyProgressNotification keeps its old
                        // value.
                        if (!AppState.Get.ProVersion)
                        {
                            // A new Transactions object is created on each click; the fragment
                            // keeps no reference to it.
                            Transactions transactions = new Transactions();
                            transactions.ShowPurchaseDialog(Activity);

                            return;
                        }

                        var newValue = obj.ToString();
                        AppState.Get.DailyProgressNotification = (newValue == "True");

                        Activity.SendBroadcast(new Intent("AppNotificationSetting"));
                    })
                    ));
            cat.AddPreference(
               new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.WeeklyOverview,
                    Resources.GetString(Resource.String.settings_title_weekly_overview) + " (PRO)",
                    Resources.GetString(Resource.String.settings_description_weekly_overview),
                    iconsBitmap,
                    6, 2,
                    ActivitySettings.SettingsType.Switch,
                    "",
                    "",
                    Toolkit.ConverBoolToFloat(AppState.Get.WeeklyOverviewNotification),
                    new Action<object>((obj) =>
                    {
                        // Same gate as the daily-progress switch. Users without ProVersion get the
                        // purchase dialog, and WeeklyOverviewNotification keeps its old value.
                        if (!AppState.Get.ProVersion)
                        {
                            Transactions transactions = new Transactions();
                            transactions.ShowPurchaseDialog(Activity);

                            return;
                        }

                        var newValue = obj.ToString();
                        AppState.Get.WeeklyOverviewNotification = (newValue == "True");

                        Activity.SendBroadcast(new Intent("AppNotificationSetting"));
                    })
                    ));
        }

        /// <summary>
        /// Builds the today-widget page: a theme segment plus three integer pickers. Each one
        /// writes straight to AppState.Get and broadcasts "WidgetSetting"; the parent callback is
        /// not called on this page.
        /// </summary>
        private void GenerateTodayWidgetLayout(Activity activity, PreferenceScreen preferenceScreen)
        {
            var cat = new SettingsCategory(activity)
            {
                Title = ""
            };
            preferenceScreen.AddPreference(cat);
            // Theme segment. The parsed value goes into TodayWidgetTheme, whose stored integer
            // also sets the starting segment.
            cat.AddPreference(
               new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.TodayWidgetTheme,
                    Resources.GetString(Resource.String.settings_title_theme),
                    "",
                    iconsBitmap,
                    2, 6,
                    ActivitySettings.SettingsType.SegmentControl,
                    Resources.GetString(Resource.String.settings_value_theme_brand),
                    Resources.GetString(Resource.String.settings_value_theme_dark),
                    AppState.Get.TodayWidgetTheme,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.TodayWidgetTheme = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                    })
                    ));
            // The left and right statistic pickers each store the chosen value as a parsed integer
            // and then broadcast "WidgetSetting".
            cat.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.TodayWidgetLeftStat,
                    Resources.GetString(Resource.String.notification_left_statistic) + " (PRO)",
                    "",
                    iconsBitmap,
                    3, 6,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.TodayWidgetLeftStat,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.TodayWidgetLeftStat = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                    })
                    ));
            cat.AddPreference(
                 new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.TodayWidgetRightStat,
                    Resources.GetString(Resource.String.notification_right_statistic) + " (PRO)",
                    "",
                    iconsBitmap,
                    4, 6,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.TodayWidgetRightStat,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.TodayWidgetRightStat = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                    })
                    ));
            // Transparency is parsed as an integer, so a reported "50" is stored as 50. This row
            // passes the same icon integers as the theme row.
            cat.AddPreference(
                 new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.TodayWidgetTransparency,
                    Resources.GetString(Resource.String.settings_title_transparency) + " (PRO)",
                    "",
                    iconsBitmap,
                    2, 6,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.TodayWidgetTransparency,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.TodayWidgetTransparency = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("WidgetSetting"));
                    })
                    ));
        }

        /// <summary>
        /// Watch-app page. The two pickers only store their integers: no broadcast is sent and the
        /// parent is not notified, so any code that needs the values must read them from
        /// AppState.Get.
        /// </summary>
        private void GenerateWatchAppLayout(Activity activity, PreferenceScreen preferenceScreen)
        {
            var cat = new SettingsCategory(activity)
            {
                Title = ""
            };
            preferenceScreen.AddPreference(cat);
            cat.AddPreference(
                 new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.WatchAppLeftStat,
                    Resources.GetString(Resource.String.notification_left_statistic),
                    "",
                    iconsBitmap,
                    3, 6,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.WatchAppLeftStat,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.WatchAppLeftStat = int.Parse(newValue);
                    })
                    ));
            cat.AddPreference(
                 new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.WatchAppRightStat,
                    Resources.GetString(Resource.String.notification_right_statistic),
                    "",
                    iconsBitmap,
                    4, 6,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.WatchAppRightStat,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.WatchAppRightStat = int.Parse(newValue);
                    })
                    ));
        }

        /// <summary>
        /// The data-management rows hold no value. Each click passes a FunctionCall to the host and
        /// leaves the work to it.
        /// </summary>
        private void GenerateDataManagementLayout(Activity activity, PreferenceScreen preferenceScreen)
        {
            var cat = new SettingsCategory(activity)
            {
                Title = ""
            };
            preferenceScreen.AddPreference(cat);
            cat.AddPreference(
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.BackupActivitiesData,
                    Resources.GetString(Resource.String.word_activities_backup) + " (PRO)",
                    "",
                    iconsBitmap,
                    5, 5,
                    ActivitySettings.SettingsType.Empty,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        // The backup row maps to FunctionCall.Export.
                        NotifyParentSettingsChanged(ActivitySettings.FunctionCall.Export);
                    })
                    ));
            cat.AddPreference(
               new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.RestoreActivitiesData,
                    Resources.GetString(Resource.String.word_activities_restore) + " (PRO)",
                    "",
                    iconsBitmap,
                    6, 5,
                    ActivitySettings.SettingsType.Empty,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        // The restore row maps to FunctionCall.ImportXml.
                        NotifyParentSettingsChanged(ActivitySettings.FunctionCall.ImportXml);
                    })
                    ));
            cat.AddPreference(
                   new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.ClearData,
                    Resources.GetString(Resource.String.settings_title_delete_data),
                    "",
                    iconsBitmap,
                    2, 5,
                    ActivitySettings.SettingsType.Empty,
                    "",
                    "",
                    0,
                    new Action<object>((obj) =>
                    {
                        // Deletion is requested with FunctionCall.DeleteData; this fragment does
                        // not ask for confirmation itself.
                        NotifyParentSettingsChanged(ActivitySettings.FunctionCall.DeleteData);
                    })
                    ));
        }

        /// <summary>
        /// Main-notification page. All four rows are created first and added together at the end,
        /// so the AddPreference calls alone decide their display order.
        /// </summary>
        private void GenerateMainNotificationLayout(Activity activity, PreferenceScreen preferenceScreen)
        {
            var cat = new SettingsCategory(activity)
            {
                Title = ""
            };
            preferenceScreen.AddPreference(cat);

            // Every callback on this page broadcasts "AppMainNotificationSetting" and does not
            // call the parent delegate.
            var settingMainNotifTheme = 
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.MainNotifTheme,
                    Resources.GetString(Resource.String.settings_title_theme) + " (PRO)",
                    "",
                    iconsBitmap,
                    2, 6,
                    ActivitySettings.SettingsType.SegmentControl,
                    Resources.GetString(Resource.String.settings_value_theme_brand),
                    Resources.GetString(Resource.String.settings_value_theme_dark),
                    AppState.Get.MainNotifTheme,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.MainNotifTheme = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("AppMainNotificationSetting"));
                    })
                    );
            // The title uses ?? "" so that a null resource string becomes empty. The empty string
            // on the same line is the description argument.
            var settingMainNotifTextOnly =
                new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.MainNotifTextOnly,
                    Resources.GetString(Resource.String.settings_title_text_only) ?? "", "",
                    iconsBitmap,
                    6, 2,
                    ActivitySettings.SettingsType.Switch,
                    "",
                    "",
                    Toolkit.ConverBoolToFloat(AppState.Get.MainNotifTextOnly),
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        // Turning text-only on also turns MainNotifSystemTheme off. Turning
                        // text-only off leaves MainNotifSystemTheme as it was.
                        AppState.Get.MainNotifTextOnly = (newValue == "True");
                        if (AppState.Get.MainNotifTextOnly)
                        {
                            AppState.Get.MainNotifSystemTheme = false;
                        }

                        // Both flags are written before the broadcast is sent, so a receiver that
                        // reads AppState.Get afterwards sees both updates.
                        Activity.SendBroadcast(new Intent("AppMainNotificationSetting"));
                    })
                    );
            // Left statistic picker. Like the right one below, it stores a parsed integer in
            // AppState.Get.
            var settingMainNotifLeftStat =
                 new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.MainNotifLeftStat,
                    Resources.GetString(Resource.String.notification_left_statistic) + " (PRO)",
                    "",
                    iconsBitmap,
                    3, 6,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.MainNotifLeftStat,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.MainNotifLeftStat = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("AppMainNotificationSetting"));
                    })
                    );
            var settingMainNotifRightStat =
                 new ActivitySettingsPref(
                    activity,
                    (int)SettingsIds.MainNotifRightStat,
                    Resources.GetString(Resource.String.notification_right_statistic) + " (PRO)",
                    "",
                    iconsBitmap,
                    4, 6,
                    ActivitySettings.SettingsType.ValuePicker,
                    "",
                    "",
                    AppState.Get.MainNotifRightStat,
                    new Action<object>((obj) =>
                    {
                        var newValue = obj.ToString();
                        AppState.Get.MainNotifRightStat = int.Parse(newValue);

                        Activity.SendBroadcast(new Intent("AppMainNotificationSetting"));
                    })
                    );

            // The rows are shown in the order they are added here: theme, text-only, left
            // statistic, right statistic.
            cat.AddPreference(settingMainNotifTheme);
            cat.AddPreference(settingMainNotifTextOnly);
            cat.AddPreference(settingMainNotifLeftStat);
            cat.AddPreference(settingMainNotifRightStat);
        }
    }
}
