/*
 * Interface for death ray blockers, given by two points and a forward vector.
 */
namespace Battle.Weapons
{
	public interface IDeathRayBlocker
	{
		UnityEngine.Vector2 Pt1 { get; }

		UnityEngine.Vector2 Pt2 { get; }

		UnityEngine.Vector2 Forward { get; }
	}
}
