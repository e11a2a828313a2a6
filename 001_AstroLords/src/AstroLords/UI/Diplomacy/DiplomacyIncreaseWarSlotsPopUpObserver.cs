/*
 * Handles a one-time premium pop-up: it registers this object as the data's receiver, passes the
 * data to its listeners, and closes the pop-up whether the user accepts or cancels.
 */
using UnityEngine;

namespace AstroLords.UI.Diplomacy
{
  public class DiplomacyIncreaseWarSlotsPopUpObserver :
    BaseRecursiveDataTypeObserverBehaviour<AstroLords.UI.Premium.OneTimePremiumPopUpData>
  {
    protected override void DataHasChanged(string key, AstroLords.UI.Premium.OneTimePremiumPopUpData data)
    {
      // Set before binding, so the data already names this object when it reaches the listeners.
      data.receiver = this.gameObject;
      base.DataHasChanged(key,data);
      SetValueToListener(data, this.gameObject);
    }

    public void onOneTimePremiumAcceptClick(AstroLords.UI.Premium.OneTimePremiumPopUpData data)
    {
      PopUpController.Instance.closePopup();
    }

    public void onOneTimePremiumCancelClick(AstroLords.UI.Premium.OneTimePremiumPopUpData data)
    {
      PopUpController.Instance.closePopup();
    }
  }

}
