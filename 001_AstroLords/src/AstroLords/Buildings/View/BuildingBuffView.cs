/*
 * One row for a buff source: a description and a number of value slots, each with an optional
 * icon. Show resets the row and adds the first value, and AddBuffInfo puts each further value from
 * the same source into the next free slot. The background is white when the source is the building
 * currently shown in BuildingPopup and gray otherwise. OnClick, the NGUI click message, opens
 * BuildingPopup for that building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Domain.Account;

namespace AstroLords.Buildings.View
{
	public class BuildingBuffView : MonoBehaviour
	{
		[SerializeField] private UILabel _descriptionLabel;
		[SerializeField] private UILabel _valueOrder;
		[SerializeField] private List<UILabel> _valueLabels;
		[SerializeField] private List<UISprite> _displayedEntityTypePics;
		[SerializeField] private UISprite _background;

		/// <summary>
		/// Index of the next free value slot; Show resets it to zero.
		/// </summary>
		private int _valuesCount;
		private BuildingDescriptor _buildingDescriptor;

		public string Description { get; private set; }
		public BuffableDescriptor Descriptor { get; private set; }

		public void Show(BuffableDescriptor descriptor, string inDescription, string orderValue, string productionValue,
			string displayedPicName, UIAtlas picAtlas)
		{
			_descriptionLabel.text = inDescription;
			Description = inDescription;
			Descriptor = descriptor;
			_valueOrder.text = orderValue;

			// Non-building descriptors leave this null, so they get no highlight and clicking them
			// does nothing.
			_buildingDescriptor = Descriptor as BuildingDescriptor;

			_background.color = Color.gray;
			
			if (_buildingDescriptor != null && _buildingDescriptor.BuildingId == BuildingPopup.ShownBuilding.Id)
			{
				_background.color = Color.white;
			}

			// Hides every slot before adding the first value, so that values from an earlier use
			// of this row do not show.
			_valuesCount = 0;
			foreach (var valueLabel in _valueLabels)
			{
				valueLabel.gameObject.SetActive(false);
			}

			foreach (var valueLabel in _displayedEntityTypePics)
			{
				valueLabel.gameObject.SetActive(false);
			}

			AddBuffInfo(descriptor, productionValue, displayedPicName, picAtlas);
		}

		public void AddBuffInfo(BuffableDescriptor descriptor, string productionValue, string displayedEntityType,
			UIAtlas picAtlas)
		{
			// A value needs both a label and an icon slot. With 3 labels and 2 icons, the third
			// value is logged and dropped.
			if (_valueLabels.Count <= _valuesCount || _displayedEntityTypePics.Count <= _valuesCount)
			{
				Debug.LogError("BuildingInGCPanel cant show all buffs from curr source - to many buffs");
				return;
			}

			_valueLabels[_valuesCount].text = string.Format("{0}", productionValue);
			_valueLabels[_valuesCount].gameObject.SetActive(true);

			if (!string.IsNullOrEmpty(displayedEntityType))
			{
				_displayedEntityTypePics[_valuesCount].gameObject.SetActive(true);
				_displayedEntityTypePics[_valuesCount].spriteName = displayedEntityType;
				if (picAtlas == null)
				{
					// A null atlas falls back to the atlas named "MainGUIAtlas".
					picAtlas = AtlasManager.GetAtlasByName("MainGUIAtlas");
				}
				_displayedEntityTypePics[_valuesCount].atlas = picAtlas;
			}
			else if (_displayedEntityTypePics[_valuesCount] != null)
			{
				_displayedEntityTypePics[_valuesCount].gameObject.SetActive(false);
			}

			_valuesCount++;
			// Descriptor follows the most recently added value, while _buildingDescriptor keeps
			// the one set in Show.
			Descriptor = descriptor;
		}

		private void OnClick()
		{
			if (_buildingDescriptor != null)
			{
				BuildingPopup.Show(_buildingDescriptor.BuildingId);
			}
		}
	}
}
