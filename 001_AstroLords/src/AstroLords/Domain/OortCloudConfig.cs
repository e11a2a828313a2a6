/*
 * Cloud map settings: asteroid movement prices and limits, the cloud radius and the refresh
 * period, and the science ({"name", "level"}) needed to move an asteroid.
 */
using Astrolords.Datatypes;

namespace AstroLords.Domain
{
    /// <summary>
    /// The constructor publishes the object as Instance, giving static access to the cloud
    /// settings.
    /// </summary>
    public class OortCloudConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Parsed from a nested object. Its name and level are read with no fallback value.
        /// </summary>
        public class ScienceRequirement
        {
            public readonly string name;
            public readonly int level;

            public ScienceRequirement(CommandData data)
            {
                name = data.GetString("name");
                level = data.GetInt("level");
            }
        }

        /// <summary>
        /// Set by each constructor call, so it holds the most recently built config and stays null
        /// until one is built.
        /// </summary>
        public static OortCloudConfig Instance { get; private set; }

        public readonly float initialAsteroidSpeed;
        public readonly float oortUpdateTimeInSeconds;
        /// <summary>
        /// The unit in which DynamicSectorEntity.radius is expressed.
        /// </summary>
        public readonly float oortCloudRadius;
        public readonly int maneuverSpeedChangingPricePerUnitInEnergy;
        public readonly int maneuverDegreeChangingPricePerUnitInEnergy;
        public readonly int MaxNubesInKuiper;
        public readonly ScienceRequirement scienceRequirementForAsteroidMovement;

        public OortCloudConfig(CommandData data) : base(data)
        {
            Instance = this;
            initialAsteroidSpeed = data.GetFloat("initialAsteroidSpeed");
            oortUpdateTimeInSeconds = data.GetFloat("oortUpdateTimeInSeconds");
            oortCloudRadius = data.GetFloat("oortCloudRadius");
            maneuverSpeedChangingPricePerUnitInEnergy = data.GetInt("maneuverSpeedChangingPricePerUnitInEnergy");
            maneuverDegreeChangingPricePerUnitInEnergy = data.GetInt("maneuverDegreeChangingPricePerUnitInEnergy");
            MaxNubesInKuiper = data.GetInt("MaxNubesInKuiper");
            // Unlike the location lookup in DynamicSectorEntity, this reads the nested object
            // without a null fallback, so the config expects it to be present.
            scienceRequirementForAsteroidMovement = new ScienceRequirement(data.GetCommandData("scienceRequirementForAsteroidMovement"));
        }
    }
}
