/*
 * Shells that implement this are moved and redrawn on each Update call.
 */
namespace Battle.Weapons
{
	public interface IUpdatable
	{
		void Update(long battleTime);
	}
}
