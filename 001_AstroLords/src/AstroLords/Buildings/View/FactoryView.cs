/*
 * The part of the building popup for a factory: one row for each production slot of the
 * building, made from the row prefab.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    /// <summary>
    /// Keeps one ConveyorView row for each conveyor of the factory and reuses those rows on later
    /// Init calls.
    /// </summary>
    public class FactoryView : MonoBehaviour
    {
        [SerializeField] private ConveyorView _conveyorViewPrefab;
        [SerializeField] private UITable _conveyorsTable;

        private readonly List<ConveyorView> _conveyorViews = new List<ConveyorView>();

        public IReadonlyProducingBuildingModel Factory { get; private set; }

        public void Init(IReadonlyProducingBuildingModel factory, bool initial)
        {
            Factory = factory;
            // Copied so the count and indexed access below read one fixed sequence.
            var conveyors = new List<IReadonlyConveyorModel>(factory.Conveyors);
            // Keeps the template itself hidden, since only its copies show conveyors.
            _conveyorViewPrefab.gameObject.SetActive(false);
            // After this call the loop reads rows 0..Count-1 of _conveyorViews, so the list must
            // hold at least that many.
            AppUtils.AdjustViewsCount(_conveyorViews, _conveyorsTable.gameObject, _conveyorViewPrefab, conveyors.Count);
            for (int i = 0; i < conveyors.Count; i++)
            {
                _conveyorViews[i].gameObject.SetActive(true);
                _conveyorViews[i].Init(conveyors[i], true);
            }
            // The table is laid out again only on the first fill.
            if (initial)
            {
                _conveyorsTable.repositionNow = true;
            }
        }
    }
}
