/*
 * Quest states with explicit values from 1 (Prestarted) to 5 (Failed). No member has the default
 * value 0.
 */
namespace AstroLords.Quests
{
	public enum QuestStatus
	{
		Prestarted = 1,
		Started,
		Completed,
		Claimed,
		Failed,
	}
}
