/*
 * Shows a countdown for a diplomatic relation with another player, and enables the player button
 * only when that player is a user. handleTime runs on enable, on every data change and once a
 * second through SingleTimer. Each time it reads getBreakLinkData to choose a deadline and a label
 * key, and it hides the timer object when no time remains. The info and close-info buttons switch
 * the player button off and on. OnDisable removes the timer subscription and the click handlers
 * that OnEnable added.
 */
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.Player;
using Assets.Scripts.Utilities;
using UnityEngine;

namespace AstroLords.UI.Diplomacy
{
  public class DiplomacyUserObserver
    : BaseRecursiveDataTypeObserverBehaviour<DiplomacyRelationInfo>
  {
    [SerializeField]
    private GameObject _goTimeToIcnomingAttack;

    [SerializeField]
    private UILabel _lblTimeToIncomingAttack;

    [SerializeField]
    private UILabel _lblTitleTimer;

    [SerializeField]
    private BoxCollider _playerButton;

    [SerializeField]
    private GameObject _infoBtn;

    [SerializeField]
    private GameObject _closeInfoBtn;

    public override void OnEnable()
    {
      base.OnEnable();
      handleTime();
      // Paired with the removal in OnDisable, so a disabled observer stops receiving ticks.
      SingleTimer.Instance.OnceASecond += handleTime;
      UIEventListener.Get(_infoBtn).onClick += delegate (GameObject a)
        {
         _playerButton.gameObject.SetActive(false);
        };

      UIEventListener.Get(_closeInfoBtn).onClick += delegate (GameObject a)
        {
          _playerButton.gameObject.SetActive(true);
        };

    }

    public override void OnDisable()
    {
      SingleTimer.Instance.OnceASecond -= handleTime;
      UIEventListener.Get(_infoBtn).onClick = null;
      UIEventListener.Get(_closeInfoBtn).onClick = null;
      base.OnDisable();
    }

    protected override void DataHasChanged(string key, DiplomacyRelationInfo data)
    {
      base.DataHasChanged(key,data);
      SetValueToListener(data, this.gameObject);
      handleTime();
      if (_playerButton != null)
      {
        _playerButton.enabled = data.playerType == PlayerType.USER;
      }
    }

    private void handleTime()
    {
      DiplomacyBreakLinkData breakLinkData = getBreakLinkData;

      // Remaining ticks until the deadline; with no break-link data this is 0, which hides the
      // timer and skips the label updates below.
      var timeToAttack = breakLinkData != null ? breakLinkData.expireAt - AppUtils.serverTick : 0;
      _goTimeToIcnomingAttack.SetActive(timeToAttack > 0);
      if (timeToAttack <= 0)
        return;

      _lblTitleTimer.text = AstroLordsLocalization.getValue(breakLinkData.title);
      _lblTimeToIncomingAttack.text = DateUtils.getTimeDate(AppUtils.dateByTimestampWithoutZone(timeToAttack));
    }

      /// <summary>
      /// Checks in priority order: a union's breaking date, then the nearest incoming attack from
      /// this user that is still heading out, then an aggression expiry, then the earliest war-base
      /// expiry.
      /// </summary>
      private DiplomacyBreakLinkData getBreakLinkData
      {
          get
          {
            if (Data == null)
            {
              return null;
            }
            if (GetData.relationship == DiplomacyRelationship.UNION)
            {
              return new DiplomacyBreakLinkData(GetData.expireAt, "BREAKING_DATE");
            }

            // Only applies to non-union relations, because the union case has already returned.
            var attack2User = PlayerModel.CurrPlayer.Missions.getNearestIncomingAttackFromUser(GetData.userName);
            if (attack2User != null && !attack2User.isReturning && attack2User.isMovingToDestination)
            {
              return new DiplomacyBreakLinkData(attack2User.arrivalDate, "BEFORE_THE_ATTACK_LBL");
            }
              if (GetData is AgressionInfo)
              {
                  return new DiplomacyBreakLinkData(GetData.expireAt, "FOR_LOST_LINK_REMAINS");
              }

              if (GetData is WarInfo)
              {
                  WarBaseInfo earliestExpiringBase = null;
                  long minTimeToAttack = long.MaxValue;
                  // Picks the smallest positive expiry; for bases with expireAt 0, 500 and 300,
                  // base 0 is skipped and 300 wins.
                  foreach (var warBase in (GetData as WarInfo).warBases)
                  {
                      if (warBase.expireAt <= 0 || warBase.expireAt > minTimeToAttack) continue;
                      earliestExpiringBase = warBase;
                      minTimeToAttack = earliestExpiringBase.expireAt;
                  }
                  // Every base had a non-positive expiry, so there is no countdown.
                  if (earliestExpiringBase == null)
                      return null;
                  return new DiplomacyBreakLinkData(minTimeToAttack, "FOR_LOST_LINK_REMAINS");
              }

              return null;
          }
      }
  }


}
