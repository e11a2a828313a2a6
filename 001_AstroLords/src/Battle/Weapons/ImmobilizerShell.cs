/*
 * The immobilizer's shell: when it explodes it leaves the immobilizer field of the radius the
 * server sent (SetDeployParams) for the weapon's effect duration.
 */
using Assets.Scripts.AstroLords.Config;
using Astrolords.Datatypes;
using AstroLords.Domain;
using Battle.Effects.View;

namespace Battle.Weapons
{
    public class ImmobilizerShell : ConstructionShell
    {
        /// <summary>
        /// Field lifetime in ms, used when the weapon config has no effectDurationTime property.
        /// </summary>
        private const long DefaultFieldDuration = 1000;

        /// <summary>
        /// Stays -1 until SetDeployParams is called; while it is not positive, Destroy shows no
        /// field.
        /// </summary>
        private int _deployRadius = -1;

        public ImmobilizerShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        public void SetDeployParams(int deployRadius)
        {
            _deployRadius = deployRadius;
        }

        public override void Destroy(bool explode)
        {
            // The base call runs first, so the explosion shows and the flight view goes back to
            // the pool before the field appears.
            base.Destroy(explode);
            if (!explode || _deployRadius <= 0 || Resources == null)
            {
                return;
            }

            long duration = DefaultFieldDuration;
            // Example: with effectDurationTime 3000 the field ends at ServerTick + 3000; without
            // the property it ends at ServerTick + 1000.
            WeaponConfigInfo config = WeaponConfigInfo.GetWeaponConfig(ShellType);
            if (config != null && config.ContainsProperty(WeaponConfigProperty.effectDurationTime))
            {
                duration = config.GetIntProperty(WeaponConfigProperty.effectDurationTime);
            }

            ZoneEffectView field = Resources.GetImmobilizerZoneEffect();
            if (field != null)
            {
                // The field opens at the shell's last position, with the radius the server sent.
                field.Show(Position, _deployRadius, AppGlobalVariables.ServerTick + duration);
            }
        }
    }
}
