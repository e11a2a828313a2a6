/*
 * Battle kinds with explicit numbers; 2, 8 and 9 are unused, None is -2 and Unknown is -1.
 */
namespace Assets.Scripts.Common
{
	public enum BattleType
	{
		None = -2,
		Unknown = -1,
		DeathMatch = 0,
		TeamDeathMatch = 1,
		BossFight = 3,
		Training = 4,
		Robbery = 5,
		Capture = 6,
		TrainingTutorial = 7,
		Duel = 10,
		Quest = 11,
		SmartTeamDeathMatch = 12
	}
}
