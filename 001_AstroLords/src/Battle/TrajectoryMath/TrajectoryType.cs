/*
 * Kinds of projectile path, stored as a byte; ZBallisticTrajectory is 7, so 5 and 6 are unused.
 */
namespace Battle.TrajectoryMath
{
	public enum TrajectoryType : byte
	{
		Asteroid,
		Ballistic,
		Linear,
		Static,
		Spline,
		ZBallisticTrajectory = 7
	}
}
