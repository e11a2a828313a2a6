/*
 * Shows one lord's minibot progress bar and whether the lord is selected. The data arrives either
 * through the observer base or directly through UpdateLord. Mark and unmark clicks are reported to
 * ancestor objects by message, and the general button opens the captain pop-up for the same
 * adapter.
 */
using AstroLords.Domain;
using AstroLords.Player;
using AstroLords.UI.Missions;

namespace AstroLords.UI.Diplomacy
{
  using UnityEngine;

  public class LordInfoObserver
    : BaseDataTypeObserverBehaviour<MissionLordAdapter>
  {

    [SerializeField]
    private GameObject _activeBtn;
    [SerializeField]
    private GameObject _inactiveBtn;
    [SerializeField]
    private UITiledSprite _progressSprite;
    
    public void UpdateLord(MissionLordAdapter lord)
    {
      this.DataHasChanged(".", lord);
    }

    protected override void DataHasChanged(string key, MissionLordAdapter data)
    {
      base.DataHasChanged(key, data);
      var mimibotCurrentAvaliable = (float)data.ship.getMinibotCurrent;
      var minibotMaximum = (float)data.ship.minibotLimit;
      var resolution = 97f;
      // Fill ratio stretched over a 97-unit width; for example, 3 of 12 minibots gives 0.25 × 97 =
      // 24.25 as the x scale.
      var scaleFactor = mimibotCurrentAvaliable / minibotMaximum;
      _progressSprite.gameObject.transform.localScale = new Vector3(scaleFactor * resolution, 12, 1);

      _inactiveBtn.SetActive(!data.isSelected);
      _activeBtn.SetActive(data.isSelected);
    }
    private void NotifyLordClicked(bool isActive)
    {
      // Any ancestor that defines OnLordBtnClick receives the adapter, and a missing receiver is
      // not an error.
      SendMessageUpwards("OnLordBtnClick",GetData, SendMessageOptions.DontRequireReceiver);
    }
    public void MarkLord()
    {
      NotifyLordClicked(false);
    }
    public void UnmarkLord()
    {
      NotifyLordClicked(true);
    }
    public void OnGeneralClick()
    {
      CaptainPopup.ShowPopup(GetData);
    }
  }


}
