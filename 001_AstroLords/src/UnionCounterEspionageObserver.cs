/*
 * Sets up a counter-espionage mission on a union member's base. Enemy activity is cached per union
 * base id. On a cache miss, DataHasChanged requests the activity. OnGetTarget stores the answer
 * and calls UpdateData, which runs DataHasChanged again, and that pass finds the cached entry and
 * binds it. Plus and minus buttons change the spy count. OnSendClick checks for activity and spies
 * before it creates the mission.
 */
using AstroLords.Player;
using AstroLords.Commands.Diplomacy;
using AstroLords.Services;
using UnityEngine;

public class UnionCounterEspionageObserver : BaseRecursiveDataTypeObserverBehaviour<UnionCounterEspionageData>
{

  [SerializeField]
  private WaitingArrowWithBlackout _createUnionCounterEspionageWaiting;
  
  /// <summary>
  /// Static, so it tracks whether any instance is open; a response that arrives after the pop-up
  /// closes is dropped.
  /// </summary>
  private static bool _opened = false;

  public override void OnEnable()
  {
    base.OnEnable();
    _opened = true;
  }

  public override void OnDisable()
  {
    base.OnDisable();
    _opened = false;
  }

  protected override void DataHasChanged(string key, UnionCounterEspionageData data)
  {
    base.DataHasChanged(key, data);
    
    if (data == null)
    {
      return;
    }

    // A cached result is bound right away, with no request.
    if (data.enemyActivityMap.ContainsKey(data.currentUnionBase.id))
    {
      data.enemyActivity = data.enemyActivityMap[data.currentUnionBase.id];
      SetValueToListener(data, this.gameObject);
      return;
    }
    BaseService<DiplomacyService>.instance.GetUnionCounterEspionageTarget(data.interactingUserName, data.currentUnionBase.id).
      AddResponderWithCommand<GetUnionCounterEspionageTargetCommand>(OnGetTarget);
  }

  private void OnGetTarget(GetUnionCounterEspionageTargetCommand command)
  {
    if (!_opened)
    {
      return;
    }
    // The check keeps Add from throwing if the id is already cached.
    if (!GetData.enemyActivityMap.ContainsKey(command.baseId))
    {
      GetData.enemyActivityMap.Add(command.baseId, command.targetActivity);
    }
    UpdateData();
  }

  public void OnSendClick(UnionCounterEspionageData data )
  {
    if (GetData == null)
    {
      PopUpController.Instance.closePopup();
      return;
    }

    if (GetData.enemyActivity == null)
    {
      PopUpController.Instance.showAlertWithMessageKey("NO_ENEMY_ACTIVITY");
      return;
    }

    if (GetData.Spies <= 0)
    {
      PopUpController.Instance.showAlertWithMessageKey("CANT_CREATE_MISSION_WITH_0_SPIES");
      return;
    }
    _createUnionCounterEspionageWaiting.ShowWaiting();
    // The pop-up closes immediately, and the waiting overlay is hidden only when the mission
    // callback runs.
    PlayerModel.CurrPlayer.Missions.createUnionCounterEspionage(GetData.currentBase.id, GetData.Spies, false,
      GetData.enemyActivity.username, GetData.interactingUserName, GetData.currentUnionBase.id, (success)=>
      {
        _createUnionCounterEspionageWaiting.Hide();
      });
    PopUpController.Instance.closePopup();
  }

  public void OnSliderIncrease()
  {
    if (GetData == null)
    {
      return;
    }
    // The count has no limit here; OnSendClick rejects zero or negative values.
    ++GetData.Spies;
    UpdateData();
  }

  /// <summary>
  ///   Handle click on minus button for Diplomacy spy slider.
  /// </summary>
  public void OnSliderDecrease()
  {
    if (GetData == null)
    {
      return;
    }
    --GetData.Spies;
    UpdateData();
  }
}
