/*
 * Shows requirement rows for building, duration and resource costs. The base RequirementView hides
 * the row when the requirement does not exist, sets the description, colors a status sprite, and
 * toggles a "not fulfilled" object. Each subclass turns its own input into the (description,
 * fulfilled, exists) triple.
 */
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Buildings.View
{
    public class BuildingRequirementView: RequirementView
    {
        [SerializeField]
        private UISprite _buildingIco;

        public void UpdateBuildingRequirement(EntityType buildingType, int buildingLevel)
        {
            // EntityType.None means there is no building requirement. The row is hidden and the
            // building icon is left as it was.
            bool requirementExists = buildingType != EntityType.None;
            this.UpdateRequirement(
                BuildingModificationView.GetBuildRequiredBuildingText(buildingType, buildingLevel),
                BuildingModificationView.GetBuildingRequirementFulfilled(buildingType, buildingLevel),
                requirementExists);
            if (requirementExists)
	        {
                _buildingIco.spriteName = AtlasManager.GetBuildingPictureName(buildingType, buildingLevel);
	        }
        }
    }

    public class DurationRequirementView: RequirementView
    {
        /// <summary>
        /// A duration is never treated as unfulfilled. The row only shows when ticks is positive,
        /// so a zero duration hides it.
        /// </summary>
        public void UpdateDurationRequirement(long ticks)
        {
            this.UpdateRequirement(ticks.ToDayHourMinutesSecondsString(3), true, ticks > 0);
        }
    }

    public class RequirementView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _parentObj;

        [SerializeField]
        private UILabel _description;

        [SerializeField]
        private UISprite _status;

        [SerializeField]
        private GameObject _notFulfilledParent;

        private Color _okColor = Color.green;

        private Color _noColor = Color.red;

        /// <summary>
        /// Every widget is optional and null-checked. The status color is green when the
        /// requirement is fulfilled or does not exist. The "not fulfilled" object depends only on
        /// fulfilled, so it can still turn on while the row itself is hidden.
        /// </summary>
        public void UpdateRequirement(string description, bool fulfilled, bool requirementExists)
        {
            if (this._parentObj != null)
            {
                this._parentObj.SetActive(requirementExists);
            }

            if (this._description != null)
            {
                this._description.text = description;
            }

            if (this._status != null)
            {
                if (fulfilled || !requirementExists)
                {
                    this._status.color = this._okColor;
                }
                else
                {
                    this._status.color = this._noColor;
                }
            }

            if (this._notFulfilledParent != null)
            {
                this._notFulfilledParent.SetActive(!fulfilled);
            }
        }
    }

    public class ResourceRequirementView : RequirementView
    {
        [SerializeField]
        private UISprite _resourceIco;

        public void UpdateResourceRequirement(EntityType resource, int amount)
        {
            _resourceIco.atlas = AtlasManager.GetEntityAtlas(resource);
            _resourceIco.spriteName = AtlasManager.GetEntityPicName(resource, false);
            // Sets the icon to its native size first, then scales it down to fit within 34 by 30.
            _resourceIco.MakePixelPerfect();
            NGUIUtils.ClampSpriteScaleRelatively(this._resourceIco, 34f, 30f, false);
            // Without full control of the shown base, resources are not checked and the
            // requirement counts as met. An amount of 0 hides the row.
            bool fulfilled = !BaseView2.ShownBase.FullControl
                || BaseView2.ShownBase.EnoughResources(resource, amount);
            this.UpdateRequirement(amount.ToString(), fulfilled, amount > 0);
        }
    }
}
