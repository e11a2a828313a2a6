/*
 * Tags battle events, stored as a ushort; values count up in order except where set explicitly.
 */
namespace Battle.BattleEvents
{
	public enum BattleEventType : ushort
	{
		ShipShoot,
		ShellCreate,
		ShellExplode,
		/// <summary>
		/// Set explicitly to 4, so 3 is unused and AsteroidExplode becomes 5.
		/// </summary>
		AsteroidCreate = 4,
		AsteroidExplode,
		ShipDamage,
		ShipMove,
		ShieldReload,
		/// <summary>
		/// Jumps to 10, leaving 9 unused; ShellUpdate is 11 and later members count up from there.
		/// </summary>
		GameOver = 10,
		ShellUpdate,
		MegaNuke,
		RestoreHP,
		StatusEffect,
		Respawn,
		TakeSurprise,
		ConstructionDeploy,
		ConstructionDestroy,
		AskForRespawn,
		CenterNuke,
		ShellsCollizion,
		ShipJoin,
		StarbasePortalCreated,
		ShipTeleportOpen,
		ShipTeleport,
		StartUnlimitedHealth,
		StartUnlimitedEnergy,
		DrawDebugGeometry,
		Dispel,
		AutopilotEnabled,
		EffectRemove
	}
}
