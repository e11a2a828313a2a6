/*
 * Blinds a ship. On the player's own ship the battle camera shows noise until it ends. Init, run
 * when a battle view starts, clears a blind camera left from an earlier battle.
 */
using AstroLords.Battle;
using Battle.Effects.View;

namespace Battle.Effects
{
    public class Blindness : EffectOnShip
    {
        public Blindness(ShipBase ship, long endTime) : base(ship, EffectType.Blindness, endTime)
        {
        }

        public override bool IsNegative
        {
            get { return true; }
        }

        public static void Init()
        {
            SetCameraBlind(false);
        }

        private static void SetCameraBlind(bool blind)
        {
            if (BattleCameraController.Instance != null)
            {
                BattleCameraController.Instance.BlindEffect(blind);
            }
        }

        protected override EffectOnShipView CreateView()
        {
            return Resources.GetBlindnessEffect();
        }

        public override void Start()
        {
            base.Start();
            if (Ship.IsCurrent)
            {
                SetCameraBlind(true);
            }
        }

        public override void Stop()
        {
            base.Stop();
            if (Ship.IsCurrent)
            {
                SetCameraBlind(false);
            }
        }
    }
}
