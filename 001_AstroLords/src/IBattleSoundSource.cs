/*
 * Battle events that the sound controller plays effects for.
 */
using System;
using AstroLords.Domain;

public interface IBattleSoundSource
{
    /// <summary>
    /// Shell shot and explosion handlers get an EntityType, so a listener can choose an effect per
    /// type.
    /// </summary>
    event Action<EntityType> OnShellShoot;
    event Action<EntityType> OnShellExplode;
    event Action OnShipHPDamaged;
    event Action OnShipShieldDamaged;
    /// <summary>
    /// Ship destruction passes a ShipType instead; the other events carry no data.
    /// </summary>
    event Action<ShipType> OnShipDestroyed;
    event Action OnShellsCollided;
    event Action OnBlackHoleCreated;
    event Action OnBlackHoleDestroyed;
    event Action OnRespawn;
    event Action OnJoin;
    event Action OnSurprizePicked;
    event Action OnConstructionCreated;
    event Action OnStarbasePortalCreated;
    event Action OnBlackHoleActive;
    event Action OnStarbasePortalActive;
}
