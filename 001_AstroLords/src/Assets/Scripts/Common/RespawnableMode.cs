/*
 * Three modes numbered 1 to 3; False takes 2 implicitly, and the default value 0 matches no
 * member.
 */
namespace Assets.Scripts.Common
{
	public enum RespawnableMode
	{
		True = 1,
		False,
		Both = 3
	}
}
