namespace ActivityTracker.Droid
{
    /// <summary>
    /// Preference ids of the settings rows. A row that opens a page is a multiple of 1000 and the
    /// rows of that page follow it in tens; ActivitySettingsPref tests these values.
    /// </summary>
    public enum SettingsIds
    {
        DailyGoal = 1000,
        MetricsSystem = 2000,
        PersonalProfile = 3000,
        Gender = 3010,
        UserWeight = 3020,
        UserHeight = 3030,
        UserStepLength = 3040,
        Notifications = 4000,
        CountOnAppIcon = 4010,
        DailyReminders = 4020,
        DailyProgress = 4030,
        WeeklyOverview = 4040,
        MainNotifTheme = 4060,
        MainNotifTextOnly = 4070,
        MainNotifLeftStat = 4080,
        MainNotifRightStat = 4090,
        WidgetsMenu = 5000,
        TodayWidgetTheme = 5010,
        TodayWidgetLeftStat = 5020,
        TodayWidgetRightStat = 5030,
        TodayWidgetTransparency = 5040,
        WatchAppLeftStat = 6010,
        WatchAppRightStat = 6020,
        NotificationsMenu = 7000,
        DataManagementMenu = 8000,
        BackupActivitiesData = 8010,
        RestoreActivitiesData = 8020,
        ClearData = 8030,
        ImportFromGoogleFit = 9000,
        Tutorial = 10000,
        Support = 11000,
        AccelerometerSensitivity = 12000,
        PrivacyPolicy = 13000
    }
}
