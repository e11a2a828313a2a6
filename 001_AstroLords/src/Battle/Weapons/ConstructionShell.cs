/*
 * A shell that carries a construction (barrier, field, black hole) to where it is deployed; it
 * flies with the construction shell view.
 */
using Astrolords.Datatypes;
using UnityEngine;

namespace Battle.Weapons
{
    public class ConstructionShell : RegularShell
    {
        public ConstructionShell(CommandData data, long creationServerTime, EntityType shellType, int shooterShipId)
            : base(data, creationServerTime, shellType, shooterShipId)
        {
        }

        protected override PoolItem CreateView()
        {
            return Resources.GetConstructionShellGameObject();
        }

        /// <summary>
        /// The flight direction now, in the battle plane.
        /// </summary>
        public Vector3 GetForwardAtServerTime()
        {
            Vector2 direction = Direction;
            return new Vector3(direction.x, direction.y, 0f);
        }
    }
}
