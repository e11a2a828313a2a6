using AstroLords.Domain.Base;

namespace AstroLords.Domain.OortCloud
{
	/// <summary>
	/// An asteroid with no owner, which lords can capture; id is the asteroid's id.
	/// </summary>
	public class EmptyAsteroidInfo : SectorEntity
	{
		public EmptyAsteroidInfo (string asteroidId, string name, BaseLocationInfo location)
			: base(OortEntityType.EMPTY_ASTEROID, asteroidId, name, location)
		{
		}
	}
}
