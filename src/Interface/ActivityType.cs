/*
 * Names the interface sections, from time ranges to settings and the tutorial.
 */
namespace ActivityTracker.Interface
{
	public enum ActivityType
	{
		None,
		Hours,
		Days,
		Weeks,
		Months,
		Settings,
		Tutorial
	}
}
