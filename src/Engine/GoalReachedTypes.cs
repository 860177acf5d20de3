/*
 * Names the two goal milestones: fully reached and halfway reached.
 */
namespace ActivityTracker.Engine
{
	public enum GoalReachedTypes
	{
		GoalReached,
		GoalHalfReached
	}
}
