/*
 * Lets the player choose which facility on an enemy war base to sabotage and then sends the
 * sabotage order. Show counts the player's spies on that base and opens the pop-up with them.
 * Selection starts from the base's current sabotage type and changes when a target button is
 * pressed. UpdateSelection stores the chosen type and lights the matching color tween and
 * selection marker. The send button closes the pop-up and sends the last chosen type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class SabotagePopUpObserver : BaseRecursiveDataTypeObserverBehaviour<SabotagePopUpData>
{
  [SerializeField]
  private List<TweenColor> _targets;

  /// <summary>
  /// The order fixes the button indices, and _targets and _selectionParents must be in the same
  /// order.
  /// </summary>
  private List<SabotageType> _sabotageButtonTypes =
        new List<SabotageType>()
        {
          SabotageType.HABITAT, SabotageType.SHELL_PRODUCTION,
          SabotageType.STARBASE_REPAIR, SabotageType.MINERALS_PRODUCTION
        };
  /// <summary>
  /// Last selected type, read by OnSendClick.
  /// </summary>
  private SabotageType _currentType;
  private Dictionary<SabotageType,TweenColor> _targetMap;
  [SerializeField]
  private List<GameObject> _selectionParents;

  public static void Show(WarBaseInfo baseModel)
  {
    var spiesCount = BaseService<DiplomacyService>.instance.mySpiesOnEnemyBase(baseModel.id, baseModel.relationship.userName);

    PopUpController.Instance.showPopUpWithData("Diplomacy/SabotagePopup",
      new SabotagePopUpData(baseModel.relationship.userName, baseModel,spiesCount,baseModel.accessLevel));
  }

  public override void Init()
  {
    _targetMap = new Dictionary<SabotageType, TweenColor>();
    foreach (var target in _targets)
    {
      // Each tween's GameObject name must parse as a SabotageType, and Dictionary.Add throws if
      // two names are the same.
      _targetMap.Add(EnumUtils.parse<SabotageType>(target.name), target);
    }
    base.Init();
  }

  protected override void DataHasChanged(string key, SabotagePopUpData data)
  {
    base.DataHasChanged(key, data);
    SetValueToListener(data, this.gameObject);
    // Starts the selection from the type already set on the base.
    UpdateSelection(data.destinationBaseInfo.sabotageType);
  }

  public void OnSendClick()
  {
    PopUpController.Instance.closePopup();
    BaseService<DiplomacyService>.instance.CreateSabotage(GetData.userName, GetData.destinationBaseInfo.id, _currentType);
  }

  public void OnSabotageHabitatPressed()
  {
    OnSabotageTargetClick(SabotageType.HABITAT);
  }
  public void OnSabotageShellsPressed()
  {
    OnSabotageTargetClick(SabotageType.SHELL_PRODUCTION);
  }
  public void OnSabotageStarbaseRepairPressed()
  {
    OnSabotageTargetClick(SabotageType.STARBASE_REPAIR);
  }
  public void OnSabotageMineralsPressed()
  {
    OnSabotageTargetClick(SabotageType.MINERALS_PRODUCTION);
  }
  public void OnSabotageTargetClick(SabotageType type)
  {
    UpdateSelection(type);
  }
  public override void OnEnable()
  {
    // Applies the stored selection again when the pop-up is shown again.
    UpdateSelection(_currentType);
    base.OnEnable();
  }

  public void OnSabotageInfoClick(GameObject sender)
  {
    PopUpController.Instance.showMessage(AstroLordsLocalization.getValue("SABOTAGE_MECHANIC_TIP"));
  }

  private void UpdateSelection(SabotageType selectedType)
  {
    _currentType = selectedType;
    if (_targets != null)
    {
      var i = 0;
      foreach (var target in _targets)
      {
       // Plays the tween forward for the selected button and in reverse for the others, matched by
       // index, so _targets may hold at most four entries.
       target.Play(_sabotageButtonTypes[i] == selectedType);
        ++i;

      }
    }

    // The smaller of the two counts keeps the index valid if fewer selection markers are assigned.
    for (int i = 0; i < Mathf.Min(_sabotageButtonTypes.Count,_selectionParents.Count); i++)
    {
      _selectionParents[i].SetActive(_sabotageButtonTypes[i] == selectedType);
    }
  }
}
