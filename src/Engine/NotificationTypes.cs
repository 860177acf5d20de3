/*
 * Lists the notification kinds: ongoing, daily, daily progress and weekly.
 */
namespace ActivityTracker.Engine
{
	public enum NotificationTypes
	{
		Ongoing,
		Daily,
		DailyProgress,
		Weekly
	}
}
