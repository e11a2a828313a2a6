/*
 * Keeps one static reference to the enabled camera component, set in OnEnable and cleared in
 * OnDisable, and exposes the InertialCameraManager found on the same object plus the serialized
 * main and effects cameras. Enabling a second instance logs an error but still replaces the
 * reference.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Стандартный класс для работы с камерой.
    /// </summary>
    public class MainCamera : MonoBehaviour
    {
        public static MainCamera Instance { get; private set; }
        
        private void OnEnable()
        {
            if (Instance != null)
            {
                Debug.LogError("MainCamera OnEnable fail");
            }

            Instance = this;
            
            InertialCamera = GetComponent<InertialCameraManager>();
        }
        
        private void OnDisable()
        {
            if (Instance == null)
            {
                Debug.LogError("MainCamera OnDisable fail");
            }

            Instance = null;
        }

        /// <summary>
        /// Рекомендуется использовать InertialCamera.CurrCamera, а не Camera для работы с главной камерой.
        /// </summary>
        [SerializeField]
        private EffectsCamera _effectsCamera;

        public InertialCameraManager InertialCamera { get; private set; }

        /// <summary>
        /// Returns null instead of throwing when no instance is enabled, since OnDisable clears
        /// Instance.
        /// </summary>
        public static EffectsCamera EffectCamera { get { return (Instance == null)?null:Instance._effectsCamera; } }
        
        [SerializeField]
        private Camera _mainCamera;
        public Camera Camera { get { return _mainCamera; } }
    }
}
