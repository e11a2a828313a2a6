/*
 * Shows a captain card and, when the captain is a MissionResutLordInfo, that captain's mission
 * outcome: frag icons, state, spent minibots and shells, and earned experience. Show stores the
 * captain and its cast, then redraws the result panel and the card. A plain LordInfo hides the
 * result panel. The card is created from a prefab on first use and then reused.
 */
using AstroLords.Domain;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Missions.Result;
using System.Collections.Generic;
using UnityEngine;

public class CaptainInMissionView : MonoBehaviour
{
    private MissionResutLordInfo _resultCaptain;
    private LordInfo _captain;

    [SerializeField]
    private GameObject _resultParent;
    [SerializeField]
    private GameObject _deadParent;
    [SerializeField]
    private GameObject _aliveParent;
    [SerializeField]
    private GameObject _retreatedParent;
    [SerializeField]
    private List<GameObject> _fragParents;
    [SerializeField]
    private UILabel _lostMinibots;
    [SerializeField]
    private UILabel _lostShells;
    [SerializeField]
    private UILabel _gainedXP;
    [SerializeField]
    private GameObject _captainPrafab;
    private CaptainView _captainView;

    public void Show(LordInfo captain)
    {
        _captain = captain;
        _resultCaptain = captain as MissionResutLordInfo;

        UpdateView();
    }

    private void UpdateView()
    {
        UpdateResult();
        UpdateCaptain();
    }

    private void UpdateResult()
    {
        if (_resultParent == null)
        {
            return;
        }

        if (_resultCaptain == null)
        {
            _resultParent.SetActive(false);
            return;
        }

        _resultParent.SetActive(true);

        if (_fragParents != null)
        {
            for (int i = 0; i < _fragParents.Count; i++)
            {
                // Frags light the first icons in order. For example, five icons and frags 2 light
                // icons 0 and 1; frags above the icon count light them all.
                _fragParents[i].SetActive(i < _resultCaptain.frags);
            }
        }

        if (_deadParent != null)
        {
            // At most one of the three state objects is active; a state other than these three
            // hides all of them.
            _deadParent.SetActive(_resultCaptain.state == MissionLordState.DESTROYED);
        }

        if (_aliveParent != null)
        {
            _aliveParent.SetActive(_resultCaptain.state == MissionLordState.SURVIVED);
        }

        if (_retreatedParent != null)
        {
            _retreatedParent.SetActive(_resultCaptain.state == MissionLordState.RETREATED);
        }

        if (_lostMinibots != null)
        {
            _lostMinibots.text = _resultCaptain.spent.minibots.ToString();
        }

        if (_lostShells != null)
        {
            _lostShells.text = _resultCaptain.spent.shells.ToString();
        }

        if (_gainedXP != null)
        {
            _gainedXP.text = _resultCaptain.ernedExp.ToString();
        }
    }

    private void UpdateCaptain()
    {
        // The card is created as a child of this object on first call. If the prefab has no
        // CaptainView, the card step is skipped.
        if (_captainView == null)
        {
            _captainView = NGUITools.AddChild(this.gameObject, _captainPrafab).GetComponent<CaptainView>();
        }

        if (_captainView == null)
        {
            return;
        }

        _captainView.gameObject.SetActive(true);
        _captainView.SetObservedCaptain(_captain);
    }

    /// <summary>
    /// Opens the used-weapons popup with a container built from the result's spent record.
    /// </summary>
    public void OnSpentPressed()
    {
        UsedWeaponsPopup.Show(new WeaponContainer(_resultCaptain.spent.SpentContainer), true);
    }
}
