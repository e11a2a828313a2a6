/*
 * The popup that carries people or goods from one own base to another (OortUiController opens it
 * with the bases whose starbase is on). Workers, pilots and spies travel as a cyborgs transport
 * mission; minerals, minibots and microchips go through the starbases. The improved send is the
 * quicker one. The popup closes as the send goes out.
 */
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Oort
{
	public class TransportationPopUpObserver : BaseDataTypeObserverBehaviour<TransportationPopUpData>
	{
		private static readonly EntityType[] Transported = { EntityType.Worker, EntityType.Pilot, EntityType.Spy, EntityType.Minerals, EntityType.Minibot, EntityType.Microchip };

		[SerializeField]
		private PopupListWithIcons _sourceAsterSelection;
		[SerializeField]
		private PopupListWithIcons _destAsterSelection;
		[SerializeField]
		private PopupListWithIcons _typeSelection;
		[SerializeField]
		private UIInput _quantityInput;

		protected override void DataHasChanged(string key, TransportationPopUpData data)
		{
			base.DataHasChanged(key, data);
			List<string> icons = new List<string>();
			List<string> names = new List<string>();
			foreach (IReadonlyBaseModel baseModel in data.bases)
			{
				icons.Add(AtlasManager.GetBaseIconPicName(baseModel.Type));
				names.Add(baseModel.Name);
			}
			int shown = Mathf.Max(0, data.bases.FindIndex(baseModel => baseModel.Id == BaseView2.ShownBaseId));
			_sourceAsterSelection.SetItems(icons, names, shown);
			_destAsterSelection.SetItems(icons, names, shown == 0 ? 1 : 0);

			icons = new List<string>();
			names = new List<string>();
			foreach (EntityType type in Transported)
			{
				icons.Add(AtlasManager.GetEntityPicName(type, false));
				names.Add(AstroLordsLocalization.getValue(string.Format("weapons_{0}_TITLE", Entity.EntityTypeToName(type))));
			}
			_typeSelection.SetItems(icons, names, 0);
		}

		public void OnSendPressed()
		{
			Send(false);
		}

		public void OnSendImprovedPressed()
		{
			Send(true);
		}

		public void OnClosePressed()
		{
			PopUpController.Instance.closePopup();
		}

		private void Send(bool improved)
		{
			long sourceBaseId = GetData.bases[_sourceAsterSelection.SelectedInd].Id;
			long destinationBaseId = GetData.bases[_destAsterSelection.SelectedInd].Id;
			EntityType type = Transported[_typeSelection.SelectedInd];
			int quantity;
			int.TryParse(_quantityInput.text, out quantity);
			// As the cyborgs popup's slider, the amount goes up to what the source base holds.
			List<ResourceInfo> sent = new List<ResourceInfo> { new ResourceInfo(type, Mathf.Min(quantity, AppUtils.entityCountByBase(sourceBaseId, type))) };

			PopUpController.Instance.closePopup();
			if (Entity.EntityTypeToCategory(type) == EntityCategory.People)
			{
				PlayerModel.CurrPlayer.Missions.createCyborgsTranspotation(sourceBaseId, destinationBaseId, sent, improved, null);
			}
			else
			{
				AppService.BaseService.BaseTransportResources(sourceBaseId, destinationBaseId, sent, improved, MarketConfig.Instance.tax);
			}
		}
	}
}
