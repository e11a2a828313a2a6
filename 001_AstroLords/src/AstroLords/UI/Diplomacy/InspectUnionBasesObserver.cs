/*
 * Handles the pop-up for inspecting another player's union bases. When the data has no bases yet,
 * it asks the profile service for them and shows a waiting overlay. The response stores the bases,
 * selects the first one and calls UpdateData, which runs DataHasChanged again. That second pass
 * returns early because the bases are now present. The inspect button opens the espionage view for
 * the selected base.
 */
using AstroLords.Commands;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Diplomacy
{
  public class InspectUnionBasesObserver : BaseRecursiveDataTypeObserverBehaviour<InspectUnionBasePopUpData>
  {
    [SerializeField]
    private WaitingArrowWithBlackout _waitingUnionBases;

    protected override void DataHasChanged(string key, InspectUnionBasePopUpData data)
    {
      base.DataHasChanged(key, data);
      SetValueToListener(data, this.gameObject);
      // Already loaded, so no new request is made and the update from OnInspectResponse does not
      // loop.
      if (data.unionBases != null)
        return;
      AppService.ProfileService.ProfileOtherUserInspect(data.userName).
          AddResponderWithCommand<ProfileOtherUserInspectCommand>(OnInspectResponse);
      _waitingUnionBases.ShowWaiting();
    }

    public void onInspectClick()
    {
      // Closes six stacked pop-ups before opening the base view.
      PopUpController.Instance.closePopup();
      PopUpController.Instance.closePopup();
      PopUpController.Instance.closePopup();
      PopUpController.Instance.closePopup();
      PopUpController.Instance.closePopup();
      PopUpController.Instance.closePopup();

      EspionagePopUpBehaviour.WatchPlayerBase(GetData.userName, GetData.currentBase.id);
    }

    void onUnionBasesLoaded()
    {
      // Clearing both fields makes the next DataHasChanged request the bases again.
      GetData.unionBases = null;
      GetData.currentBase = null;
      UpdateData();
    }

    void OnInspectResponse(ProfileOtherUserInspectCommand command)
    {
      _waitingUnionBases.Hide();
      GetData.unionBases = command.unionBases;

      // The first returned base becomes the selected one by default.
      GetData.currentBase = GetData.unionBases[0];
      UpdateData();
    }



  }
}
