/*
 * Lists the lords that took part in a mission and, when the mission carries a robbery result, the
 * defending starbase's losses. Show stores the mission and its result and picks which side to list
 * first. ShowLords then fills a reused set of CaptainInMissionView rows and toggles the two
 * side-switch buttons, and ShowStarbase fills the starbase panel. ShowAttackers, ShowDefenders and
 * OnStarbaseSpentShellsPressed all read the _mission and _missionResult stored by Show, so Show
 * must run first.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using AstroLords.Shop;
using UnityEngine;

public class CaptainsMissionDetails : MonoBehaviour
{
    /// <summary>
    /// Row views kept across calls; after AppUtils.AdjustViewsCount is given the lord count, the
    /// list is indexed up to that count, so it must then hold at least that many views.
    /// </summary>
    List<CaptainInMissionView> _shownLordViews = new List<CaptainInMissionView>();
    RobberyMissionResult _missionResult;
    MissionInfo _mission;
    [SerializeField]
    CaptainInMissionView _captainInMissionPrefab;
    [SerializeField]
    UIGrid _capsParent;
    List<LordInfo> _shownLords;
    /// <summary>
    /// Which side is listed; it survives between calls, so a later Show with no result keeps the
    /// last value.
    /// </summary>
    bool _attackerLordsShown;
    [SerializeField]
    GameObject _showAttackersButton;
    [SerializeField]
    GameObject _showDefendersButton;

    [SerializeField]
    GameObject _starbaseParent;
    [SerializeField]
    GameObject _starbaseLostParent;
    [SerializeField]
    UITable _starbaseLostEntitiesTable;
    [SerializeField]
    UILabel _starbaseLevel;
    [SerializeField]
    UILabel _starbaseHPLost;
    [SerializeField]
    GameObject _starbaseHPLostParent;
    [SerializeField]
    UILabel _starbaseShellsSpent;
    [SerializeField]
    GameObject _starbaseShellsSpentParent;
    [SerializeField]
    UILabel _starbaseCannonsLost;
    [SerializeField]
    GameObject _starbaseCannonsLostParent;
    [SerializeField]
    UILabel _starbaseRadarsLost;
    [SerializeField]
    GameObject _starbaseRadarsLostParent;
    [SerializeField]
    GameObject _starbaseNothingLostParent;

    public void Show(MissionInfo mission)
    {
        // The cast gives null for missions without a result, which sends control to the else
        // branch below.
        var robberyResult = mission as MissionWithResult;
		// With no lord list, the panel and both switch buttons are hidden and the stored fields
		// are left as they were, so they still hold the previous mission.
		if (mission.Lords == null)
		{
			gameObject.SetActive (false);
			if (_showAttackersButton != null){
				_showAttackersButton.SetActive (false);
			}
			if (_showDefendersButton != null){
				_showDefendersButton.SetActive (false);
			}
			return;
		}
		gameObject.SetActive(true);
        if (robberyResult != null && robberyResult.result != null)
        {
            _missionResult = robberyResult.result;
            _mission = mission;
            // For an incoming attack the defenders are listed first; for any other accessory the
            // attackers are.
            _attackerLordsShown = mission.accessory != MissionAccessory.INCOMING_ATTACK;
        }
        else
        {
            _mission = mission;
            // A null result makes ShowLords use the mission's own lord list and makes ShowStarbase
            // hide the starbase panel.
            _missionResult = null;
        }
        ShowLords(_attackerLordsShown);
        ShowStarbase();
    }

    void ShowLords(bool AttackerLordsShown)
    {
        _attackerLordsShown = AttackerLordsShown;
        // Created once here; the result branch clears and refills it in place, while the other
        // branch replaces it with a fresh copy.
        if(_shownLords == null)
        {
            _shownLords = new List<LordInfo>();
        }
        if(_missionResult != null)
        {
            _shownLords.Clear();
            if(_attackerLordsShown)
            {
                // The main attacker's lords come first, then those of each entry in attackers, in
                // order; e.g. a main attacker with 2 lords plus one ally with 3 gives 5 rows.
                foreach(var lord in _missionResult.attacker.lords)
                {
                    _shownLords.Add(lord);
                }
				foreach (var attacker in _missionResult.attackers) {
					foreach (var lord in attacker.lords) {
						_shownLords.Add (lord);
					}
				}
            }
            else
            {
                foreach (var lord in _missionResult.defender.lords)
                {
                    _shownLords.Add(lord);
                }
				foreach (var defender in _missionResult.defenders) {
					foreach (var lord in defender.lords) {
						_shownLords.Add (lord);
					}
				}
            }
        }
        else
        {
            _shownLords = new List<LordInfo>(_mission.Lords);
        }
        _captainInMissionPrefab.gameObject.SetActive(false);
        AppUtils.AdjustViewsCount(_shownLordViews, _capsParent.gameObject, _captainInMissionPrefab, _shownLords.Count,true);
        // Views and lords are paired by index.
        for (int i=0; i<_shownLords.Count;i++)
        {
            _shownLordViews[i].Show(_shownLords[i]);
        }
        _capsParent.Reposition();
        // Each button switches to the other side, so only the one leading away from the current
        // side is active, and both are hidden when there is no result.
        _showAttackersButton.SetActive(!_attackerLordsShown && _missionResult != null);
        _showDefendersButton.SetActive(_attackerLordsShown && _missionResult != null);
    }
    public void ShowDefenders()
    {
        ShowLords(false);
    }
    public void ShowAttackers()
    {
        ShowLords(true);
    }

    void ShowStarbase()
    {
        if(_starbaseParent == null){
            return;
        }
        _starbaseParent.SetActive(_missionResult != null);
        if(_missionResult == null)
        {
            return;
        }
        // Every loss row below is shown only when its count is above zero, but its label is filled
        // either way.
        _starbaseLostParent.SetActive(_missionResult.defender.starbase.isStarbaseDestroyed);
        _starbaseLevel.text = _missionResult.defender.starbase.level.ToString();
        _starbaseHPLostParent.SetActive(_missionResult.defender.starbase.spentMinibots > 0);
        _starbaseHPLost.text = _missionResult.defender.starbase.spentMinibots.ToString();
        _starbaseShellsSpentParent.SetActive(_missionResult.defender.starbase.spentShells > 0);
        _starbaseShellsSpent.text = _missionResult.defender.starbase.spentShells.ToString();
        _starbaseCannonsLostParent.SetActive(_missionResult.defender.starbase.destroyedCannonCount > 0);
        _starbaseCannonsLost.text = _missionResult.defender.starbase.GetLocalizeDestroyedCannonCount;
        _starbaseRadarsLostParent.SetActive(_missionResult.defender.starbase.destroyedRadarCount > 0);
        _starbaseRadarsLost.text = _missionResult.defender.starbase.GetLocalizeDestroyedRadarCount;
        // Reads the activeSelf of the four rows set just above, so it must stay after them; e.g.
        // minibots 0 and shells 3 shows only the shells row and hides this one.
        _starbaseNothingLostParent.SetActive(!_starbaseHPLostParent.activeSelf && !_starbaseShellsSpentParent.activeSelf && !_starbaseCannonsLostParent.activeSelf && !_starbaseRadarsLostParent.activeSelf);
        MonoBehaviourInstance.RepositionAfterSmallDelay(_starbaseLostEntitiesTable);
    }

    public void OnStarbaseSpentShellsPressed()
    {
		// Reads the stored result, so it is only meaningful while the starbase panel is showing a
		// mission that has one.
		UsedWeaponsPopup.Show(new WeaponContainer(_missionResult.defender.starbase.spent), true);
    }
}
