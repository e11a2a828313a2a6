/*
 * Oort entity scope, valued 0 to 2: local, global or base.
 */
namespace AstroLords.Domain.OortCloud
{
	public enum OortEntityCategory
	{
		LOCAL,
		GLOBAL,
		BASE
	}
}
