/*
 * Shows a completed quest's rewards in a pop-up and claims them when the player confirms. Show
 * opens the pop-up and calls Init, which sorts the reward into two areas: stacked quantities, and
 * a grid of cards plus one view per award, premium service, base type or surprise box. Each area
 * is centred when its entry count is at or below a threshold and reset for scrolling when above
 * it. The pop-up never claims anything until the OK handler fires, and that handler relies on Init
 * having stored the quest.
 */
using System.Collections.Generic;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Domain;
using AstroLords.Premium;
using AstroLords.Quests;
using AstroLords.Shop;
using UnityEngine;

public class QuestRewardInfoPopup : MonoBehaviour
{
	/// <summary>
	/// Opens the pop-up by its prefab path, then fills the new instance from the quest before it
	/// can be confirmed.
	/// </summary>
	public static void Show(QuestModel data)
	{
		PopUpController.Instance.showPopUpWithData("EventsQuests/QuestRewardInfoPopup", new object[0]).GetComponent<QuestRewardInfoPopup>().Init(data);
	}

	private void Awake()
	{
		// Both centering components stay off until Init decides from the entry counts whether each
		// area is centred or scrolled.
		this._centeringCountables.enabled = false;
		this._centeringIdentifiables.enabled = false;
	}

	private void Init(QuestModel data)
	{
		// On null, nothing is stored, so a later OK click would use a null quest.
		if (data == null)
		{
			return;
		}
		if (this._rewardPrefab != null)
		{
			this._rewardPrefab.gameObject.SetActive(false);
		}
		this._achievementsCount = 0;
		this._data = data;
		this._reward = data.GetQuestRewards();
		this._advisorIcon.spriteName = AtlasManager.GetAdvisorPicName(data.ViewConfig.Advisor);
		this._advisorIcon.MakePixelPerfect();
		// Works on a cloned copy of the quantities so that zeroing surprises here leaves the
		// reward itself unchanged.
		EntityContainer entityContainer = new EntityContainer(this._reward.Entities.Clone().Quantities);
		int quantityInEntityType = entityContainer.GetQuantityInEntityType(EntityType.Surprise);
		entityContainer.SetQuantityInEntityType(EntityType.Surprise, 0);
		this._coutablesView.Show(null, null, false, false, WeaponCategory.NONE, ProductCategory.ALL_COUNTABLES, -1L, -1L, entityContainer, false, false, null, true, null, false);
		this._identifiablesView.SetCardsHolder(this._reward.Entities.Identifiables, null, false, null, true, null);
		bool hasAward = !string.IsNullOrEmpty(this._reward.Award);
		bool hasPremiumService = !string.IsNullOrEmpty(this._reward.PremiumServiceName);
		bool hasBaseReward = this._reward.RewardBaseType != BasesConfig.BaseType.NONE;
		int awardCount = (!hasAward) ? 0 : 1;
		int premiumServiceCount = (!hasPremiumService) ? 0 : 1;
		int baseRewardCount = (!hasBaseReward) ? 0 : 1;
		// One view per surprise box plus one each for award, premium service and base type; for
		// example, an award and 2 surprises give 3 views.
		int rewardViewsCount = awardCount + premiumServiceCount + baseRewardCount + quantityInEntityType;
		// Grows or shrinks the reused _shownRewards list to exactly rewardViewsCount entries, so
		// the index i below never runs past it.
		AppUtils.AdjustViewsCount<RewardItemView>(this._shownRewards, this._identifiablesGrid.gameObject, this._rewardPrefab, rewardViewsCount, true, -rewardViewsCount);
		int i = 0;
		// The filling order must match the count above: award, premium service, base type, then
		// surprises.
		if (hasAward)
		{
			this._shownRewards[i].ShowAchievment(this._reward.Award);
			i++;
		}
		if (hasPremiumService)
		{
			bool durable = PremiumServicesConfig.Instance.Configs[this._reward.PremiumServiceName].Durable;
			this._shownRewards[i].ShowPremiumService(this._reward.PremiumServiceName, this._reward.PremiumServiceDuration, durable);
			i++;
		}
		if (hasBaseReward)
		{
			this._shownRewards[i].ShowAsteroidReward(this._reward.RewardBaseType);
			i++;
		}
		for (int j = 0; j < quantityInEntityType; j++)
		{
			this._shownRewards[i].ShowEnumerableReward(EntityType.Surprise, 1);
			i++;
		}
		if (this._countablesParent != null)
		{
			this._countablesParent.SetActive(entityContainer.Quantities.Count > 0);
		}
		if (this._identifiablesParent != null)
		{
			this._identifiablesParent.SetActive(this._reward.Entities.Identifiables.Count + rewardViewsCount > 0);
		}
		// Entries above the threshold (more than 6 by default) get a fixed, scrollable layout. At
		// 6 or fewer, the area is centred one frame later.
		if (entityContainer.Quantities.Count > this._maxCountablesToCenter)
		{
			this._centeringCountables.transform.localPosition = Vector3.zero;
			this._centeringCountables.enabled = false;
			MonoBehaviourInstance.ExecuteAtNextFrame(delegate()
			{
				this._countablesPanel.ResetPosition();
			});
		}
		else
		{
			this._centeringCountables.enabled = true;
			MonoBehaviourInstance.ExecuteAtNextFrame(delegate()
			{
				this._centeringCountables.StartCenterTableAlign();
			});
		}
		// Cards and reward views are counted together; for example, 3 cards and 3 views make 6,
		// which is over the default 5, so no centering.
		if (this._reward.Entities.Identifiables.Count + rewardViewsCount > this._maxIdentifiablesToCenter)
		{
			this._centeringIdentifiables.transform.localPosition = Vector3.zero;
			this._centeringIdentifiables.enabled = false;
			MonoBehaviourInstance.ExecuteAtNextFrame(delegate()
			{
				this._identifiablesPanel.ResetPosition();
			});
		}
		else
		{
			this._centeringIdentifiables.enabled = true;
			MonoBehaviourInstance.ExecuteAtNextFrame(delegate()
			{
				this._centeringIdentifiables.StartCenterTableAlign();
			});
		}
		if (this._centeringGeneral != null)
		{
			MonoBehaviourInstance.ExecuteAtNextFrame(delegate()
			{
				this._centeringGeneral.StartCenterTableAlign();
			});
		}
	}

	private void OkButtonClicked(GameObject sender)
	{
		this.TakeRewardAndClose();
	}

	private void TakeRewardAndClose()
	{
		// Closes the pop-up first, then sends the claim for the stored quest id, then leaves the
		// quests view if one is open.
		PopUpController.Instance.closePopup();
		QuestsController.Instance.SendClaimRewardRequest(this._data.Id);
		if (EventsQuestsView.Instance != null)
		{
			EventsQuestsView.Instance.OnBackPressed();
		}
	}

	[SerializeField]
	private CenterGameObject _centeringCountables;

	[SerializeField]
	private StorageView _coutablesView;

	[SerializeField]
	private GameObject _countablesParent;

	[SerializeField]
	private UIDraggablePanel _countablesPanel;

	[SerializeField]
	private UIGrid _identifiablesGrid;

	[SerializeField]
	private CardHolderView _identifiablesView;

	[SerializeField]
	private RewardItemView _rewardPrefab;

	[SerializeField]
	private int _maxCountablesToCenter = 6;

	[SerializeField]
	private CenterGameObject _centeringIdentifiables;

	[SerializeField]
	private GameObject _identifiablesParent;

	[SerializeField]
	private UIDraggablePanel _identifiablesPanel;

	/// <summary>
	/// Kept across Init calls and resized there rather than rebuilt.
	/// </summary>
	private List<RewardItemView> _shownRewards = new List<RewardItemView>();

	[SerializeField]
	private int _maxIdentifiablesToCenter = 5;

	[SerializeField]
	private CenterGameObject _centeringGeneral;

	[SerializeField]
	private UISprite _advisorIcon;

	private QuestModel _data;

	private QuestReward _reward;

	private int _achievementsCount;
}
