/*
 * Building process kinds numbered 0 to 8 by declaration order, so reordering the members changes
 * their values.
 */
namespace Assets.Scripts.Datatypes
{
	public enum ProcessType
	{
		CONSTRUCTION,
		UPGRADE,
		DOWNGRADE,
		DESTROY,
		SALVAGE,
		NORMAL,
		CHANGE_BRANCH,
		MOVE,
		PIN_CONVEYOR
	}
}
