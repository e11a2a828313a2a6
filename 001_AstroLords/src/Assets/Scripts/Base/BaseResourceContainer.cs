/*
 * Loads the base screen's assets through DLC: the 3D model of a building type at an upgrade
 * step ("Buildings/<TYPE>/<TYPE>_<step>" in bundle Buildings, "_Hologram" for the placing
 * preview), taken from Pool when one is free, and the starbase's progress indicators.
 */
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

namespace Assets.Scripts.Base
{
    public class BaseResourceContainer
    {
        private const string BuildingsBundle = "Buildings";
        private const string IndicatorsBundle = "BaseIndicators";

        private static readonly BaseResourceContainer SingletonInstance = new BaseResourceContainer();

        public static BaseResourceContainer Instance
        {
            get { return SingletonInstance; }
        }

        /// <summary>
        /// A model of the building type at the upgrade step, or null when the asset is missing.
        /// A variant above 0 picks the prefab with that suffix.
        /// </summary>
        public static BuildingView CreateBuildingModelInstance(EntityType buildingType, int upgradeInd, int variant,
            bool isHologram, BasesConfig.BaseType baseType)
        {
            string typeName = Entity.EntityTypeToName(buildingType);
            string path = string.Format("Buildings/{0}/{0}_{1}", typeName, upgradeInd);
            if (variant > 0)
            {
                path += "_" + variant;
            }
            if (isHologram)
            {
                path += "_Hologram";
            }
            GameObject prefab = DLC.Load(path, BuildingsBundle) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Cant find building prefab " + path);
                return null;
            }
            BuildingView view = prefab.GetComponent<BuildingView>();
            if (view == null)
            {
                Debug.LogError("Building prefab " + path + " has no BuildingView");
                return null;
            }
            view.Init(buildingType, upgradeInd, baseType, isHologram);
            BuildingView instance = Pool.Instance != null
                ? Pool.Instance.Pop(view) as BuildingView
                : ClassUtils.Instantiate(view, true) as BuildingView;
            if (instance != null)
            {
                instance.Init(buildingType, upgradeInd, baseType, isHologram);
            }
            return instance;
        }

        public GameObject GetStarbaseSwitchingProgress()
        {
            return CreateIndicator("StarbaseSwitchingProgress");
        }

        public GameObject GetCannonRepairProgress()
        {
            return CreateIndicator("CannonRepairProgress");
        }

        private static GameObject CreateIndicator(string name)
        {
            GameObject prefab = DLC.Load("BaseIndicators/" + name, IndicatorsBundle) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("Cant find indicator prefab " + name);
                return new GameObject(name);
            }
            return ClassUtils.Instantiate(prefab, true) as GameObject;
        }
    }
}
