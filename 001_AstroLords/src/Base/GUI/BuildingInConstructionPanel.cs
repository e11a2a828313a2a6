/*
 * One building of the construction queue in the base's panel: its picture and title. Panels are
 * dragged onto each other to swap their buildings in the queue (DragDropSurface).
 */
using AstroLords.Base.Buildings;
using UnityEngine;

namespace Base.GUI
{
    public class BuildingInConstructionPanel : MonoBehaviour
    {
        [SerializeField] private UISprite _icon;
        [SerializeField] private UILabel _title;

        public IReadonlyBuildingModel Building { get; private set; }

        public void Init(IReadonlyBuildingModel building)
        {
            Building = building;
            if (building == null)
            {
                return;
            }
            if (_icon != null)
            {
                _icon.atlas = AtlasManager.GetBuildingAtlas(building.BuildingType);
                _icon.spriteName = AtlasManager.GetBuildingPicName(building.BuildingType);
            }
            if (_title != null)
            {
                _title.text = AstroLordsLocalization.GetBuildingTitle(building.BuildingType);
            }
        }
    }
}
