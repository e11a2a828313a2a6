/*
 * Shows a spy mission in progress and closes its popup once the mission has a result or its next
 * update time has passed, clearing the base data with null first.
 */
using AstroLords.Domain.Missions;
using AstroLords.Player;
using AstroLords.UI.Diplomacy.Domain;


namespace AstroLords.UI.Missions
{
	public class SendSpiesInProgressObserver : BaseRecursiveDataTypeObserverBehaviour<MissionInfo>
	{
		public void onCancelMissionClick(MissionInfo data)
		{
			// The popup closes without waiting for the cancel response.
			PlayerModel.CurrPlayer.Missions.cancelMission(data.id, null);
			PopUpController.Instance.closePopup();
		}

		protected override void DataHasChanged(string key, MissionInfo data)
		{
			if(data == null)
			{
				return;
			}

			if (data.resultStatus != MissionResultStatus.IN_PROGRESS || AppUtils.serverTick >= data.nextUpdateDate)
			{
				base.DataHasChanged(key, null);
				PopUpController.Instance.closePopup();
				return;
			}

			SetValueToListener(data, this.gameObject);
			base.DataHasChanged(key, data);
		}
	}
}
