using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// The camera that draws the advanced effects over the main camera's picture; the quality
    /// settings turn it on or off.
    /// </summary>
    public class EffectsCamera : MonoBehaviour
    {
        [SerializeField]
        private Camera _camera;

        private void OnEnable()
        {
            if (_camera != null)
            {
                _camera.enabled = true;
            }
        }

        private void OnDisable()
        {
            if (_camera != null)
            {
                _camera.enabled = false;
            }
        }
    }
}
