/*
 * Shows an alert view while no research is active, and repositions the surrounding table. It
 * subscribes to science storage updates while enabled and refreshes right away on enable, so its
 * state is current even when no update arrives.
 */
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Science
{
    public class ScienceAlertEmptyQueueBehaviour : MonoBehaviour
    {
        [SerializeField]
        private GameObject _alertView;

        [SerializeField]
        private UITable _table;

        public void OnEnable()
        {
            ScienceService.OnScienceStorageUpdated += OnScienceStorageUpdated;
            OnScienceStorageUpdated();
        }

        public void OnDisable()
        {
            ScienceService.OnScienceStorageUpdated -= OnScienceStorageUpdated;
        }

        private void OnScienceStorageUpdated()
        {
            _alertView.setActive(!ScienceService.instance.hasActiveResearch);

            if (_table != null)
            {
                _table.Reposition();
            }
        }
    }
}
