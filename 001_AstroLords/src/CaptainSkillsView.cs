/*
 * Shows one captain's free skill points and its weapon, leadership and piloting skill trees, and
 * keeps them current by observing the shown LordInfo. SetObservedCaptain moves the observer
 * registration from the old captain to the new one and redraws. OnDisable drops the registration
 * and OnEnable restores it, so updates arrive only while the view is active. Each change
 * notification reruns UpdateView, which passes the lord to every SkillTreeView. The reset and
 * dismiss buttons forward the current lord to HangarUiController.
 */
using AstroLords.Domain;
using UnityEngine;
using AstroLords.Observers;
using AstroLords.Player;
using System.Collections.Generic;

public class CaptainSkillsView : MonoBehaviour, IObserver
{	
	[SerializeField] SkillTreeView _weaponSkills;
	[SerializeField] SkillTreeView _leadershipSkills;
	[SerializeField] SkillTreeView _pilotingSkills;
	[SerializeField] UILabel _freeSkillPoints;
	[SerializeField] GameObject _actionButtonsParent;
	[SerializeField] List<GameObject> _hideOnNotControlledCap;
    /// <summary>
    /// Null until SetObservedCaptain receives a captain. UpdateView reads it without a check, so
    /// callers guard against null, and notifications come only from a lord this view registered on.
    /// </summary>
    LordInfo _observedLord = null;

	void IObserver.UpdateData(AstroLords.Observers.IObservable data)
	{
		UpdateView();
	}

	private void UpdateView()
	{
		if (_freeSkillPoints != null)
		{
            _freeSkillPoints.text = _observedLord.freeSkillPoints.ToString();
		}

        if (_actionButtonsParent != null)
        {
            // Shown only when the captain belongs to the local player and equipping is allowed.
            _actionButtonsParent.SetActive(_observedLord.PlayerId == PlayerModel.CurrPlayer.Id && _observedLord.EquippingAllowed);
        }

        _weaponSkills.Show(_observedLord, _observedLord.ShowableWeaponSkills, TreeSkillCategory.WEAPON);
        _leadershipSkills.Show(_observedLord, _observedLord.ShowableLeadershipSkills, TreeSkillCategory.LEADERSHIP);
        _pilotingSkills.Show(_observedLord, _observedLord.ShowablePilotSkills, TreeSkillCategory.PILOT);

        // These objects depend only on EquippingAllowed, unlike the action buttons, which also
        // require ownership.
        foreach (var item in _hideOnNotControlledCap)
        {
            item.SetActive(_observedLord.EquippingAllowed);
        }
	}

    public void OnResetSkillsClicked()
    {
        HangarUiController.ResetSkillsPressed(_observedLord);
    }

    public void OnFireCaptainClicked()
    {
        HangarUiController.DismissPressed(_observedLord, OnDismissResponse);
    }

    private void OnDismissResponse(bool dismissed)
    {
        if (dismissed)
        {
            PopUpController.Instance.closePopup();
        }
    }

    #region membership

    public long ShownCaptainId
    {
        get
        {
            // -1 means no captain is shown.
            return _observedLord != null ? _observedLord.Id : -1;
        }
    }

    public void SetObservedCaptain(LordInfo shownLord)
    {
        if (_observedLord != null)
        {
            _observedLord.RemoveObserver(this);
        }

        if (shownLord != null)
        {
            shownLord.AddObserver(this);
        }

        _observedLord = shownLord;
        InitView();

        if(_observedLord != null)
        {
            UpdateView();
        }
    }

    void OnEnable()
    {
        if (_observedLord != null)
        {
            _observedLord.AddObserver(this);
        }

        if (_observedLord != null)
        {
            UpdateView();
        }
    }

    void OnDisable()
    {
        if (_observedLord != null)
        {
            _observedLord.RemoveObserver(this);
        }
    }

    private void InitView()
    {
    }

    #endregion membership
}
