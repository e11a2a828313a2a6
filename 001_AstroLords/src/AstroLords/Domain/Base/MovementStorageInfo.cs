/*
 * How a base moves, from its "movementStorage" data: {"location": {"lng", "lat"}, "movement":
 * {"bearing", "speed"} for a drift, or {"maneuver": maneuver data} during a manoeuvre}.
 */
using AstroLords.Base;
using Astrolords.Datatypes;

namespace AstroLords.Domain.Base
{
    /// <summary>
    /// Built either from server data or from the live movement model. Both paths give type NONE
    /// without movement, NORMAL during a manoeuvre, and otherwise DRIFT only when the speed is
    /// above zero.
    /// </summary>
    public class MovementStorageInfo
    {
        /// <summary>
        /// The changes a manoeuvre makes, and the place it flies to (null for none).
        /// </summary>
        public class ManeuverInfo
        {
            public readonly int speedShift;
            public readonly int bearingShift;
            public readonly BaseLocationInfo targetLocation;

            public ManeuverInfo(IReadonlyManeurModel maneuver)
            {
                speedShift = maneuver.SpeedShift;
                bearingShift = maneuver.BearingShift;
                targetLocation = maneuver.TargetLocation == null ? null : maneuver.TargetLocation.ToBaseLocation();
            }
        }

        public readonly MovementType type;
        public readonly float bearing;
        public readonly float speed;
        public readonly BaseLocationInfo location;
        public readonly ManeuverInfo serverManeuver;

        public MovementStorageInfo(CommandData data)
        {
            CommandData locationData = data.GetCommandDataOrNull("location");
            // The location is read independently of the movement, so a base at rest can still
            // carry a place.
            location = locationData == null ? null : new BaseLocationInfo(locationData);
            CommandData movement = data.GetCommandDataOrNull("movement");
            if (movement == null)
            {
                type = MovementType.NONE;
                return;
            }
            if (movement.ContainsKey("maneuver"))
            {
                ManeurModel maneuver = ManeurModelDeserializer.Create(movement.GetCommandData("maneuver"));
                int currSpeed, currBearing;
                // The manoeuvre's speed and bearing are sampled at the server tick current at
                // construction. They form a snapshot that does not advance afterwards.
                maneuver.GetBearingSpeed(Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick, out currSpeed, out currBearing);
                speed = currSpeed;
                bearing = currBearing;
                serverManeuver = new ManeuverInfo(maneuver);
                // The temporary model is destroyed only after its shifts and target have been
                // copied into ManeuverInfo.
                maneuver.Destroy();
                type = MovementType.NORMAL;
                return;
            }
            bearing = movement.GetFloat("bearing", 0f);
            speed = movement.GetFloat("speed", 0f);
            // A plain movement with a speed of zero or below counts as NONE even when a bearing is
            // given. For example, speed 0 with bearing 90 gives NONE.
            type = speed > 0 ? MovementType.DRIFT : MovementType.NONE;
        }

        public MovementStorageInfo(IReadonlyMovementModel movement, IReadonlyOortLocationModel location)
        {
            this.location = location == null ? null : location.ToBaseLocation();
            if (movement == null)
            {
                type = MovementType.NONE;
                return;
            }
            bearing = movement.CurrBearing;
            speed = movement.CurrSpeed;
            if (movement.CurrManeur != null)
            {
                serverManeuver = new ManeuverInfo(movement.CurrManeur);
                type = MovementType.NORMAL;
            }
            else
            {
                type = speed > 0 ? MovementType.DRIFT : MovementType.NONE;
            }
        }
    }
}
