/*
 * Maps the graphics quality level to a resource quality name and tells observers when quality may
 * have changed. Init runs only once and creates the observable, hooks scene loads to
 * UpdateQuality, turns on background running and sets a 60 fps target. UpdateQuality notifies
 * observers such as quality-dependent toggles and switches the effect camera from the
 * AdvancedEffects setting.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using AstroLords.Observers;
using UnityEngine;



    public class QualityResourcesController
    {

        public const string QualityIndependentLevel = "QualityIndependent";
        public static List<string> qualityLevels = new List<string>()
        {
            "QualityLevel1",
            "QualityLevel2"
        };

        private static bool _inited = false;

        public static AstroLords.Observers.Observable QualityLevelObservable { get; private set; }

        /// <summary>
        /// Graphics level 0 uses resource index 0, "QualityLevel1"; levels 1 to 3 use index 1,
        /// "QualityLevel2".
        /// </summary>
        private static Dictionary<int, int> ResourceQualityByGraphicsQuality = new Dictionary<int, int>()
        {
            { 0, 0 },
            { 1, 1 },
            { 2, 1 },
            { 3, 1 }
        };

        public static string GetCurrResourceQuality()
        {
            return qualityLevels[GetCurrResourceQualityInd()];
        }

        public static int GetCurrResourceQualityInd()
        {
            return GetResourceQualityIndByQuality(QualitySettings.GetQualityLevel());
        }

        public static void OnLoginLoaded()
        {
            Debug.Log("SystemInfo.systemMemorySize = " + SystemInfo.systemMemorySize);
            // Unity reports memory in megabytes, so a device with 1024 MB counts as low on memory
            // and is offered one quality level instead of two. Tablet or smartphone emulation
            // forces the same result.
            LowOnMemory = SystemInfo.systemMemorySize < 1500;
            if (AppGlobalVariables.EmulateTablets || AppGlobalVariables.EmulateSmartphones)
            {
                LowOnMemory = true;
            }
        }

        public static bool LowOnMemory { get; private set;}

        public static int GetGraphicsQualityLevelsCountForDevice()
        {
            if (LowOnMemory)
            {
                return 1;
            }
            return 2;
        }

        public static int GetResourceQualityIndByQuality(int graphicsQuality)
        {
            // -1 means no override; any other value is returned unchecked as the index into
            // qualityLevels.
            if (AppGlobalVariables.OverridenQualityLevel != -1)
            {
                return AppGlobalVariables.OverridenQualityLevel;
            }
            // A graphics level outside 0 to 3 makes the indexer throw KeyNotFoundException.
            return ResourceQualityByGraphicsQuality[graphicsQuality];
        }

        public static void Init()
        {
            if (_inited)
            {
                return;
            }
            _inited = true;
            QualityLevelObservable = new AstroLords.Observers.Observable();
            Scene.OnSceneLoad += OnSceneLoaded;
            Application.runInBackground = true;
            SetRefreshRate();
        }

        private static void SetRefreshRate()
        {
            Application.targetFrameRate = 60;
        }

        public static void OnSceneLoaded(string sceneName)
        {
            UpdateQuality();
        }

        public static void UpdateQuality()
        {
            // Before Init the observable is null, so only the camera step runs.
            if (QualityLevelObservable != null)
            {
                QualityLevelObservable.NotifyObservers();
            }            

            if (MainCamera.EffectCamera != null)
            {
                MainCamera.EffectCamera.enabled = SettingsController.GetSetting(SettingsController.SettingsEnum.AdvancedEffects);
            }
        }

    }
