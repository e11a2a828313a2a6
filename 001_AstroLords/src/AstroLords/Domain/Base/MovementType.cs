/*
 * Three base movement kinds, with NONE as the default 0.
 */
namespace AstroLords.Domain.Base
{
	public enum MovementType
	{
		NONE,
		DRIFT,
		NORMAL
	}
}
