/*
 * The part of the building popup for the main building: what the base stores and makes at its
 * level.
 */
using AstroLords.Base;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class MainBuildingPopupView : MonoBehaviour
    {
        [SerializeField] private UILabel _energyLabel;
        [SerializeField] private UILabel _workersLabel;
        [SerializeField] private UILabel _scienceLabel;

        private void OnEnable()
        {
            IReadonlyBaseModel shownBase = BaseView2.ShownBase;
            if (shownBase == null)
            {
                return;
            }
            _energyLabel.text = string.Format("{0}/{1}", shownBase.FreeEnergy, shownBase.EnergyGeneration);
            _workersLabel.text = string.Format("{0}/{1}", shownBase.FreeWorkers, shownBase.EntitiesCountOnBase(EntityType.Worker));
            _scienceLabel.text = shownBase.ScienceGeneration.ToString();
        }
    }
}
