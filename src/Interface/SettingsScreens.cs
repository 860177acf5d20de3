/*
 * Maps seven fixed integer ids, 0 to 6, to settings screen titles. The titles are read once from
 * string resources in the constructor. The id properties expose those fixed numbers, and
 * GetScreenName turns an id back into its title.
 */
using Android.Content;

namespace ActivityTracker.Interface
{
	public class SettingsScreens
	{
		Context context;

		string mainScreen = "";
		int mainScreenId;
		public int MainScreenId { get { return mainScreenId; } }

		string personalProfile = "";
		int personalProfileScreenId;
		public int PersonalProfileScreenId { get { return personalProfileScreenId; } }

		string notifications = "";
		int notificationsScreenId;
		public int NotificationsScreenId { get { return notificationsScreenId; } }

		string mainNotification = "";
		int mainNotificationScreenId;
		public int MainNotificationScreenId { get { return mainNotificationScreenId; } }

		string todayWidget = "";
		int todayWidgetScreenId;
		public int TodayWidgetScreenId { get { return todayWidgetScreenId; } }

		string watchApp = "";
		int watchAppScreenId;
		public int WatchAppScreenId { get { return watchAppScreenId; } }

		string dataManagement = "";
		int dataManagementScreenId;
		public int DataManagementScreenId { get { return dataManagementScreenId; } }

		/// <summary>
		/// The ids are fixed constants; mainNotification is set last and gets 6, even though its
		/// fields are declared fourth.
		/// </summary>
		public SettingsScreens(Context context)
		{
			this.context = context;

			mainScreen = context.Resources.GetString(Resource.String.main);
			mainScreenId = 0;

			personalProfile = context.Resources.GetString(Resource.String.personalProfile);
			personalProfileScreenId = 1;

			notifications = context.Resources.GetString(Resource.String.notifications);
			notificationsScreenId = 2;

			todayWidget = context.Resources.GetString(Resource.String.todayWidget);
			todayWidgetScreenId = 3;

			watchApp = context.Resources.GetString(Resource.String.watchApp);
			watchAppScreenId = 4;

			dataManagement = context.Resources.GetString(Resource.String.dataManagement);
			dataManagementScreenId = 5;

			mainNotification = context.Resources.GetString(Resource.String.mainNotification); ;
			mainNotificationScreenId = 6;
		}

		/// <summary>
		/// The switch must list the same pairs as the constructor, e.g. 4 gives the watchApp title.
		/// Any id outside 0–6, such as -1 or 7, gives "".
		/// </summary>
		public string GetScreenName(int screenId)
		{
			string screenName = "";
			switch (screenId)
			{
				case 0:
					screenName = mainScreen;
					break;
				case 1:
					screenName = personalProfile;
					break;
				case 2:
					screenName = notifications;
					break;
				case 3:
					screenName = todayWidget;
					break;
				case 4:
					screenName = watchApp;
					break;
				case 5:
					screenName = dataManagement;
					break;
				case 6:
					screenName = mainNotification;
					break;
				default:
					screenName = ""; ;
					break;
			}

			return screenName;
		}
	}
}
