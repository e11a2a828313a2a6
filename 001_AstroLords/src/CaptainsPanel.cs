/*
 * Lays out captain views and hire-captain placeholders in a grid for the base being shown.
 * OnEnable subscribes UpdateView to base-change and captain-change events and to the player's
 * generals-capacity observable, and OnDisable removes all three. Each update rebuilds the list of
 * captains to show, resizes the two view pools and binds each captain view. Hire placeholders are
 * placed after the captain views, and their count depends on the scene, base ownership and free
 * general slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AstroLords.Domain;
using AstroLords.Observers;
using UnityEngine;

using AstroLords.Player;

public class CaptainsPanel : MonoBehaviour, IObserver 
{
	/// <summary>
	/// Number of grid places shared by captains and hire placeholders; GetRequiredHirePanelsCount
	/// uses it as the upper bound.
	/// </summary>
	const int GeneralPlaceHoldersCount = 6;
	
	[SerializeField] private CaptainView _captainPrefab;
	[SerializeField] private CaptainView _hireCaptainPrefab;
	
	[SerializeField] private UIGrid _captainsParent;

	List<LordInfo> _capsToShow = new List<LordInfo>();
	List<CaptainView> _shownCaptains = new List<CaptainView>();
	List<CaptainView> _shownHirePanels = new List<CaptainView>();


	/// <summary>
	/// True only in the scene named "base"; in any other scene UpdateView skips the per-base
	/// filter.
	/// </summary>
	bool BaseOrArena {
		get {return Scene.CurrentSceneName == "base";}
	}
	void OnEnable()
	{
		_captainPrefab.gameObject.SetActive(false);
		_hireCaptainPrefab.gameObject.SetActive(false);

		BaseView2.OnCurrentIndexBaseChanged += UpdateView;
		PlayerModel.OnCaptainsChanged += UpdateView;
		PlayerModel.CurrPlayer.GeneralsCapacityObservable.AddObserver(this);
		UpdateView();
	}

	void OnDisable()
	{
		PlayerModel.CurrPlayer.GeneralsCapacityObservable.RemoveObserver(this);
		BaseView2.OnCurrentIndexBaseChanged -= UpdateView;
		PlayerModel.OnCaptainsChanged -= UpdateView;
	}

	public void UpdateData(AstroLords.Observers.IObservable data)
	{
		UpdateView();
	}
	
	private void UpdateView() 
	{
		_capsToShow.Clear();
		// In the base scene only own lords positioned at the shown base are kept, and allied lords
		// supporting that base are added. In other scenes every own lord is kept and no allied
		// lords are added.
		foreach (var captain in BaseView2.ShownPlayer.OwnLords)
		{
			if (!BaseOrArena || captain.position.BaseId == BaseView2.ShownBaseId)
			{
				_capsToShow.Add(captain);
			}
		}
		if (BaseOrArena)
		{
			foreach (var captain in BaseView2.ShownPlayer.AlliedLordsArray)
			{
				if (captain.position.SupportingBaseId == BaseView2.ShownBaseId)
				{
					_capsToShow.Add(captain);
				}
			}
		}

		// The hire-panel count comes from the number of captains found, and the captain count is
		// passed as the last argument when sizing the hire panels.
		var hirePanelsCount = GetRequiredHirePanelsCount(_capsToShow.Count);
		AppUtils.AdjustViewsCount(_shownCaptains, _captainsParent.gameObject, _captainPrefab, _capsToShow.Count, true, 0);
		AppUtils.AdjustViewsCount(_shownHirePanels, _captainsParent.gameObject, _hireCaptainPrefab, hirePanelsCount, 
			true, _capsToShow.Count);

		for (int i = 0; i < _capsToShow.Count; i++) 
		{
			_shownCaptains[i].SetObservedCaptain(_capsToShow[i]);
			_shownCaptains[i].HideOwner();
		}

		MonoBehaviourInstance.RepositionAfterSmallDelay(_captainsParent);
	}
	
	public void OnHireCaptainPressed()
	{
		// Free slots are capacity minus the shown player's general count; zero or less shows the
		// over-limit alert instead.
		if (PlayerModel.CurrPlayer.GeneralsCapacity - BaseView2.ShownPlayer.GeneralsCount > 0)
		{
			HireLordView.Show(false);	
		}
		else
		{
			PopUpController.Instance.showAlertWithMessageKey("GENERAL_SLOTS_OVERLIMIT");
		}
	}

	/// <summary>
	/// Returns 0 on a base that is not the player's, and every free slot in the fight scene. In the
	/// base scene it returns 0 on any base index other than 0. Otherwise it fills the remaining
	/// places up to six, capped by free slots: 4 captains and 5 free slots give min(6 - 4, 5) = 2.
	/// </summary>
	public static int GetRequiredHirePanelsCount(int shownCaptainsCount)
	{
		//No hire panel for foreign bases
		if (!BaseView2.IsPlayersBase)
		{
			return 0;
		}
		
		var hiredSlotAvailable = PlayerModel.CurrPlayer.GeneralsCapacity - BaseView2.ShownPlayer.GeneralsCount;
		if (Scene.CurrentSceneName == "fight")
		{
			return hiredSlotAvailable;
		}
		
		if (Scene.CurrentScene == "base" && BaseView2.ShownBaseInd != 0)
		{
			return 0;
		}
		return Mathf.Min(GeneralPlaceHoldersCount - shownCaptainsCount, hiredSlotAvailable);		
	}

	public static void ShowHireFirstGeneralPopupIfNeeded()
	{
		var player = PlayerModel.CurrPlayer;
		// Runs only when a current player exists and has the same name as the shown player.
		if (player == null || player.Name != BaseView2.ShownPlayer.Name)
		{
			return;
		}
		// The first-hire popup opens only if it was not shown before, the player has no own lords
		// and has capacity for at least one.
		if (!HireLordView.WasShown && BaseView2.ShownPlayer.OwnLords.Count == 0 && BaseView2.ShownPlayer.GeneralsCapacity > 0)
		{
			HireLordView.Show(true);
		}
	}

}
