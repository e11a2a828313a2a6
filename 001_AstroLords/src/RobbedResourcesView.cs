/*
 * Panel shown while viewing another player's base. It fills in the last spy report's resource
 * figures, access level, report time and refresh countdown, and switches between espionage and
 * union controls by alliance. OnShownBaseChanged rebuilds the content whenever the component is
 * enabled or the shown base changes. Update keeps the countdown current while the panel is open.
 * Button handlers read the shown player and base from BaseView2 and hand off to diplomacy,
 * espionage, mail and mission popups.
 */
using AstroLords;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.InternalMail;
using AstroLords.Domain;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;
using UnityEngine;

/// <summary>
/// Show tritium minerals microchips shells minibots informations.
/// </summary>
/// <history>
/// created 16.06.2014
/// </history>
/// <remarks>
/// Also this view handle general spying API calls.
/// </remarks>
public class RobbedResourcesView : MonoBehaviour
{
	/// <summary>
	/// Root of the foreign-base panel; hidden while the player's own base is shown, when
	/// _ownBaseParent is shown instead.
	/// </summary>
	[SerializeField]
	private GameObject _parent;

	[SerializeField]
	private GameObject _ownBaseParent;

	[SerializeField]
	private EntityContainerView _resourcesToRobView;

	[SerializeField]
	private GameObject _tritiumParent;
	[SerializeField]
	private UILabel _tritium;
	[SerializeField]
	private UILabel _minerals;
	[SerializeField]
	private UILabel _microchips;
	[SerializeField]
	private UILabel _shells;
	[SerializeField]
	private UILabel _minibots;
	[SerializeField]
	private UILabel _accessLevel;
	[SerializeField]
	private UILabel _remainingTimeToUpdate;
	[SerializeField]
	private UILabel _spyReportState;
	[SerializeField]
	private UIButton _refreshButton;
	[SerializeField]
    private UILabel _baseTitle;


	[SerializeField]
	private GameObject _robbedResourcesParent;

	[SerializeField]
	private GameObject _accessLevelParent;

	[SerializeField]
	private GameObject _espionageButtonsParent;

	[SerializeField]
	private GameObject _unionButtonsParent;

    [SerializeField]
    private GameObject _sendMessageParent;

    [SerializeField]
    private UITable _table;

	private void Awake()
	{
		// Subscribed from Awake until OnDestroy, so the panel rebuilds on base changes even while
		// disabled.
		BaseView2.OnCurrentIndexBaseChanged += OnShownBaseChanged;
	}

	private void OnDestroy()
	{
		BaseView2.OnCurrentIndexBaseChanged -= OnShownBaseChanged;
	}

	void OnEnable()
	{
		OnShownBaseChanged();
	}

	private void OnShownBaseChanged()
	{
		if (_table != null)
			_table.RepositionAfterSmallDelay();

		// No shown player, or one with the current player's name, counts as viewing the own base.
		if (BaseView2.ShownPlayer == null || BaseView2.ShownPlayer.Name == PlayerModel.CurrPlayer.Name)
		{
			if (_parent != null)
				_parent.SetActive(false);
			if (_ownBaseParent != null)
				_ownBaseParent.SetActive(true);
			return;
		}

        var baseReport = BaseView2.ShownBase.ResourcesToBeRobbed;

		// Without a report every figure reads ??? and the tritium row and resource list are
		// hidden.
		if (baseReport == null) {
			if (_tritiumParent != null)
				_tritiumParent.SetActive(false);
			if (_tritium != null)
				_tritium.text = "???";
			if (_minerals != null)
				_minerals.text = "???";
			if (_microchips != null)
				_microchips.text = "???";
			if (_shells != null)
				_shells.text = "???";
			if (_minibots != null)
				_minibots.text = "???";
			if (_resourcesToRobView != null)
				_resourcesToRobView.gameObject.SetActive(false);
		} else {
			// The tritium row shows only for a positive amount; shells are summed by category, the
			// others counted by entity type.
			if (_tritiumParent != null)
				_tritiumParent.SetActive(baseReport.Tritium > 0);
			if (_tritium != null)
				_tritium.text = baseReport.Tritium.ToString();
			if (_minerals != null)
				_minerals.text = baseReport.GetQuantityInEntityType(EntityType.Minerals).ToString();
			if (_microchips != null)
                _microchips.text = baseReport.GetQuantityInEntityType(EntityType.Microchip).ToString();
			if (_shells != null)
                _shells.text = baseReport.GetQuantityByCategory(EntityCategory.Shell).ToString();
			if (_minibots != null)
                _minibots.text = baseReport.GetQuantityInEntityType(EntityType.Minibot).ToString();
			if (_resourcesToRobView != null) {
				_resourcesToRobView.gameObject.SetActive(true);
				_resourcesToRobView.SetEntityContainer(baseReport, null);
			}
		}

		if (_parent != null)
			_parent.SetActive(true);
		if (_ownBaseParent != null)
			_ownBaseParent.SetActive(false);

		UpdateRemainingTime();

		if (_accessLevel != null)
            _accessLevel.text = ((int)BaseView2.ShownBase.AccessLevel).ToString();

		if (_baseTitle != null)
            _baseTitle.text = DiplomacyService.GetBaseTitle(BaseView2.ShownPlayer.Name, BaseView2.ShownPlayer.PlayerType);

		if (_spyReportState != null)
            _spyReportState.text = AstroLordsLocalization.getValue("SPY_RECORD_AS_OF") + " " + DateUtils.getTimeDate(AppGlobalVariables.LocalDateByTimestamp(BaseView2.ShownBase.InspectionTime));
		if (_refreshButton != null)
			_refreshButton.gameObject.SetActive(!BaseView2.ShownPlayer.IsAlien);
		if (_spyReportState != null)
			_spyReportState.gameObject.SetActive(true);

		// Players who are neither the current player nor allies get robbed resources, access level
		// and espionage buttons; allies get union buttons instead.
		bool notAlly = BaseView2.ShownPlayer.Name != PlayerModel.CurrPlayer.Name &&
			          !BaseView2.ShownPlayer.IsAlly;

		if (_robbedResourcesParent != null)
			_robbedResourcesParent.SetActive(notAlly);
		if (_accessLevelParent != null)
			_accessLevelParent.SetActive(notAlly);
		if (_espionageButtonsParent != null)
			_espionageButtonsParent.SetActive(notAlly);
		if (_unionButtonsParent != null)
			_unionButtonsParent.SetActive(!notAlly);

        // The message button appears only when the shown name resolves to a user player.
        if (_sendMessageParent != null)
            _sendMessageParent.SetActive(DiplomacyService.GetPlayerTypeFromName(BaseView2.ShownPlayer.Name) == PlayerType.USER);
	}

	/// <summary>
	/// Refresh base.
	/// </summary>
	/// <history>
	/// Created 18.11.2014
	/// </history>
	public void OnUpdatePressed(GameObject sender)
	{
        // Requests a fresh inspection of the shown base; the button is enabled only once
        // UpdateRemainingTime finds the wait over.
        EspionagePopUpBehaviour.WatchPlayerBase(BaseView2.ShownPlayer.Name, BaseView2.ShownBase.Id);
	}

	private void UpdateRemainingTime()
	{
		if (_refreshButton == null)
			return;

		if (!BaseView2.ShownPlayer.IsAlien)
		{
			// A next-update time of 0 or long.MaxValue yields 0, which leaves the button disabled.
			// Only a negative remainder enables refresh: e.g. next 45000 with tick 60000 gives
			// -15000, clamped to 0 and enabled. Next 60000 with tick 45000 shows 15000 ms left,
			// disabled.
			long returnTime = BaseView2.ShownBase.NextUpdateInspectionTime == 0 || BaseView2.ShownBase.NextUpdateInspectionTime == long.MaxValue
					? 0
					: BaseView2.ShownBase.NextUpdateInspectionTime - AppGlobalVariables.ServerTick;

			if (returnTime < 0)
			{
				returnTime = 0;
				_refreshButton.isEnabled = true;
			}
			else
			{
				_refreshButton.isEnabled = false;
			}

            _remainingTimeToUpdate.text = DateUtils.getTimeDate((new System.DateTime()).Add(new System.TimeSpan(returnTime * System.TimeSpan.TicksPerMillisecond)));
		}
		else
		{
			// Alien bases cannot be refreshed, so the button is disabled and the countdown blank.
			_refreshButton.isEnabled = false;
            _remainingTimeToUpdate.text = string.Empty;
		}
	}



	/// <summary>
	/// Leaves the base.
	/// </summary>
	/// <history>
	/// Created 18.11.2014
	/// </history>
	public void OnLeaveBaseClick()
	{
		Debug.Log("Leave base");

        // Returns to the scene the inspection was opened from, then resets the shown player to the
        // current player's first base.
        Scene.LoadScene(EspionagePopUpBehaviour.SceneInspectionCalledFrom);

        BaseView2.SetShownPlayer(PlayerModel.CurrPlayer.Name, PlayerModel.CurrPlayer.GetBaseIdByIndex(0));
	}

	/// <summary>
	/// Opens mail view / write message window.
	/// </summary>
	/// <history>
	/// Created 11.12.2014
	/// </history>
	public void OnMessageButtonClick()
	{
        MailPopupView.ShowMessageTo(BaseView2.ShownPlayer.Name);
	}
	
	/// <summary>
	/// Called when sabotage button clicked.
	/// </summary>
	/// <history>
	/// Created 19.11.2014
	/// </history>
	public void OnSabotageButtonClick()
	{
        DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER);
        // Sabotage on an AI relationship is refused with an alert before any base lookup.
        if (relation.relationship == DiplomacyRelationship.AI)
        {
            PopUpController.Instance.showAlertWithMessageKey("SABOTAGE_ON_ALIEN_NOT_POSSIBLE");
            return;
        }

        WarBaseInfo baseModel = relation.baseById(BaseView2.ShownBaseId) as WarBaseInfo;

		SabotagePopUpObserver.Show(baseModel);
	}

	/// <summary>
	/// Called when evacuate button clicked.
	/// </summary>
	/// <history>
	/// Created 21.11.2014
	/// </history>
	public void OnEvacuateButtonClick()
	{
        DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER);
        WarBaseInfo baseModel = relation.baseById(BaseView2.ShownBaseId) as WarBaseInfo;

		// The base is looked up before the dialog opens; the callback passes the answer on and
		// leaves the base only when confirmed.
		ConfirmationPopup.Show(
			(bool confirmed) =>
			{
                EspionagePopUpBehaviour.OnEvacuationBtnConfirmed(confirmed, baseModel);

				// leave base..
				if (confirmed)
					OnLeaveBaseClick();
			},
            AstroLordsLocalization.getValue("DIPLOMACY_EVACUATION_CONFIRMATION"));
	}

	/// <summary>
	/// Called when add spies button clicked.
	/// </summary>
	/// <history>
	/// Created 28.11.2014
	/// </history>
	public void OnAddSpiesButtonClick()
	{
        DiplomacyRelationInfo relation = DiplomacyService.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER);
        WarBaseInfo baseModel = relation.baseById(BaseView2.ShownBaseId) as WarBaseInfo;

		EspionagePopUpBehaviour.ShowAddSpiesWindow(relation, baseModel);
	}
	
	/// <summary>
	/// Called on counter espionage pressed.
	/// </summary>
	/// <history>
	/// Created 28.12.2014
	/// </history>
	public void OnCounterEspionageButtonClick()
	{
        DiplomacyController.ShowUnionCounterEspionagePopup(BaseView2.ShownPlayer.Name);
	}

	/// <summary>
	/// Called when support button clicked.
	/// </summary>
	/// <history>
	/// Created 28.12.2014
	/// </history>
	public void OnSupportButtonClick()
	{
        // Cast with as, so a relation that is not a union reaches the popup as null.
        var union = DiplomacyService.instance.getRelation(BaseView2.ShownPlayer.Name, PlayerType.USER) as UnionInfo;

        DiplomacyController.ShowUnionTransportLordsPopup(union);
	}

	/// <summary>
	/// Called when attack button clicked.
	/// </summary>
	/// <history>
	/// Created 29.04.2015
	/// </history>
	public void OnAttackBaseClick(GameObject sender)
	{
        var baseInfo = DiplomacyService.instance.getRelationBase(BaseView2.ShownPlayer.Name, BaseView2.ShownPlayer.PlayerType, BaseView2.ShownBase.Id);

        SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(BaseView2.ShownPlayer.Name, BaseView2.ShownPlayer.PlayerType, baseInfo, null));
	}



    private void Update()
    {
        // The countdown and refresh button update every frame only while the foreign-base panel is
        // active.
        if (_parent != null && _parent.activeSelf)
            UpdateRemainingTime();
    }
}
