/*
 * Serves as the base for the battle result windows. On each result it resets, finds an extra prize
 * resource for the prize icons and chooses between the reward info popup and the details view. In
 * a live game it also asks for a base storage update. Subclasses override Reset and DataHasChanged
 * and call the base first, so Reset runs before they fill their rows. The class also raises win
 * and defeat sound events for the sound controller and handles the info, close, details and replay
 * buttons.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using UnityEngine;

public class GeneralBattleResultWindow : BaseDataTypeObserverBehaviour<CommandData>, IBattleResultSoundSource	
{
	#region Data
	
	[SerializeField]
	private GameObject _rewardInfoPrefab;

	[SerializeField]
	private GameObject _detailsContent;

    [SerializeField]
    private UILabel _battleResultDescription;

    [SerializeField]
    private PlayAgainButtonView _playAgain;
	
	/// <summary>
	/// Created from the prefab on the first result, then reused.
	/// </summary>
	private GameObject _rewardInfoContent;
	
	protected BattleType _battleType;
	
	/// <summary>
	/// EntityType.Unknown means no extra prize; the prize icons' parents are then hidden.
	/// </summary>
	public EntityType AnotherPrizeType { get; private set; }

	public List<UISprite> _anotherPrizeIcons;

	#endregion

	#region Methods
	
	bool _resultShown;

    private string _battleId;
    private string _battleDecorations;
	
	/// <summary>
	/// Called first thing in DataHasChanged.
	/// </summary>
	protected virtual void Reset()
	{
		_resultShown = false;

        _battleId = null;
	}

	public override void Init()
	{	
		base.Init();
		
		// Registers this window as the sound source; OnDisable removes it.
		SoundController.Instance.SetBattleResultSoundSource(this);
	}
	
	public override void Dealloc()
	{
		base.Dealloc();
	}
	
	protected override void DataHasChanged(string key, CommandData data)
	{
		Reset();
		// A null result stops after the reset.
		if (data == null) return;
        bool isReplay = false;
        if (data.ContainsKey("isReplay"))
        {
			isReplay = data.GetBool("isReplay");
        }
        AnotherPrizeType = EntityType.Unknown;
        if (_playAgain != null)
        {
            // The play-again button is hidden for replays.
            _playAgain.gameObject.SetActive(!isReplay);
        }
        // Takes the first resource that is not microchips, minerals or credits, found player by
        // player, and stops at the first hit. For example, resources of credits and tritium give
        // tritium.
        foreach (var item in data.GetArray("data"))
        {
            var commandData = (CommandData)item;
            var resources = commandData.GetCommandData("resources");
            var ec = new EntityContainer(resources);
            foreach (var entity in ec.Quantities)
            {
                if (entity.Key == EntityType.Microchip || 
                    entity.Key == EntityType.Minerals || 
                    entity.Key == EntityType.Credits)
                {
                    continue;
                }
                AnotherPrizeType = entity.Key;
                break;
            }
            if (AnotherPrizeType != EntityType.Unknown)
            {
                break;
            }
        }

        foreach (var icon in _anotherPrizeIcons)
        {
            // Each icon's parent is shown or hidden; the atlas and sprite are set either way.
            icon.transform.parent.gameObject.SetActive(AnotherPrizeType != EntityType.Unknown);

            icon.atlas = AtlasManager.GetEntityAtlas(AnotherPrizeType);
            icon.spriteName = AtlasManager.GetEntityPicName(AnotherPrizeType, false);
            icon.MakePixelPerfect();
            // Keeps the icon within 30 by 30 after pixel-perfect sizing.
            NGUIUtils.ClampSpriteScaleRelatively(icon, 30f, 30f, false);

        }

		
		_resultShown = true;
		
		_detailsContent.SetActive(false);
		
		if (_rewardInfoContent == null) _rewardInfoContent = NGUITools.AddChild(gameObject, _rewardInfoPrefab, false);
		_rewardInfoContent.SetActive(true);
		// Sets the reward popup's local z to -30.
		GameObjectUtils.setLocalZPosition(_rewardInfoContent, -30);
		
		
		bool hasInfo = false;


        _battleId = data.GetString("battleId");
        // Defaults to an empty string; used with _battleId by the replay request.
        _battleDecorations = data.GetString("battleDecorations", string.Empty);


		// The integer is parsed as its numeric string, which gives the same enum value as a cast.
		_battleType = (BattleType)Enum.Parse(typeof(BattleType), data.GetInt("type").ToString());

        if (_battleResultDescription != null)
        {
            _battleResultDescription.text = BattleResultView.GetLocalizedBattleTypeDescriptionInResults(
                _battleType, string.Empty);
        }


		// Starting below zero lets any entry with non-negative experience qualify.
		float maxExperience = -1;
		bool isHasStarbase = false;
		CommandData maxData = new CommandData();
		string generalName = null;
		foreach(CommandData data2 in data.GetArray("data"))
		{
			// Any STARBASE entry in the result sets the flag passed to the reward popup.
			if (isHasStarbase == false && data2.ContainsKey("lordType") && data2.GetString("lordType") == "STARBASE")
			{
				isHasStarbase = true;
			}
			
			// Among the current player's non-starbase entries, the one with the most "exp" wins.
			// For example, entries with 120 and 80 pick the 120 one.
			if (data2.ContainsKey("username") && data2.GetString("username").ToUpper() == PlayerModel.CurrPlayer.Name && data2.GetString("lordType") != "STARBASE")
			{
				if (data2.GetFloat("exp") > maxExperience)
				{
					maxData = data2;
					maxExperience = data2.GetFloat("exp");
					hasInfo = true;
					generalName = data2.GetString("lordName", string.Empty);
				}
				
				// An entry with no lordId, or a lordId of -1, clears hasInfo. Order therefore
				// matters: an entry with exp 50 and a valid id followed by one with exp 30 and id
				// -1 ends with no info.
				if (!data2.ContainsKey("lordId") || data2.GetLong("lordId") == -1)
				{
					hasInfo = false;
				}
			}
		}

		// Without reward info, the details view is shown instead of the popup.
		if (hasInfo == false)
		{
			_rewardInfoContent.SetActive(false);
			_detailsContent.SetActive(true);
		}						
		else
		{
			_rewardInfoContent.GetComponent<BattleRewardInfoPopup>().Init(maxData, isHasStarbase, isReplay);

			// In a live game, the base of the general named in the chosen entry gets a storage
			// update, unless its BaseId is -1.
			if (!isReplay)
			{
				var general = PlayerModel.CurrPlayer.GetGeneralByName(generalName);
				var bid = general.position.BaseId;
				if (bid != -1)
				{
					SyncCommand.SendUpdateBaseStorage(bid, null);
				}
			}
		}
	}
	
    #region SoundHandleAreas

    /// <summary>
    /// Raised by BattleResultWinSound and BattleResultDefeatSound; the null checks skip the call
    /// when there are no subscribers.
    /// </summary>
    public event Action OnBattleResultWin;

    public event Action OnBattleResultDefeat;

    public void BattleResultWinSound()
    {
        if (OnBattleResultWin != null)
        {
            OnBattleResultWin();
        }
    }
    public void BattleResultDefeatSound()
    {
        if (OnBattleResultDefeat != null)
        {
            OnBattleResultDefeat();
        }
    }

    #endregion
    
	public void OnExperianceInfoClicked()
	{
		InfoPopups.ShowExperianceInfo();
	}
	
	public void OnFragsCountInfoClicked()
	{
		InfoPopups.ShowKillsCount();
	}
	
	public void OnDeathCountInfoClicked()
	{
		InfoPopups.ShowDeathesCount();
	}
	
	public void OnTropheysCountInfoClicked()
	{
		InfoPopups.ShowTropheysCount();
	}

    public void OnShellsInfoClicked()
    {
        InfoPopups.ShowShellsInfo();
    }
	
	public void OnGainedMicrochipsInfoClicked()
	{
		InfoPopups.ShowEarnedMicrochipsCount();
	}
	
	public void OnSpentMinibotsInfoClicked()
	{
		InfoPopups.ShowLostMinibotsCount();
	}
	
	public void OnDestroyedMinibotsInfoClicked()
	{
		InfoPopups.ShowDestroyedMinibotsCount();
	}
	
	/// <summary>
	/// For SmartTeamDeathMatch and BossFight, the credits button explains credits per minibot
	/// instead of earned credits.
	/// </summary>
	public void OnCreditsInfoClicked()
	{
        if (_battleType == BattleType.SmartTeamDeathMatch ||
            _battleType == BattleType.BossFight)
        {
            InfoPopups.ShowCredisPerMinibotsCount();
        }
        else
        {
            InfoPopups.ShowEarnedCreditsCount();
        }
	}
	
	public void OnMineralsInfoClicked()
	{
		InfoPopups.ShowEarnedMineralsCount();
	}
	
    /// <summary>
    /// For SmartTeamDeathMatch and Quest, the tritium button shows the credits-for-victory info
    /// instead.
    /// </summary>
    public void OnTritiumInfoClicked()
    {
        if (_battleType == BattleType.SmartTeamDeathMatch ||
            _battleType == BattleType.Quest)
        {
            InfoPopups.ShowEarnedCreditsForVictory();
        }
        else
        {
            InfoPopups.ShowEarnedTritiumCount();
        }
    }
	
	#endregion
	
	/// <summary>
	/// Closes the popup and shows the next stacked battle result. It then exits the battle only if
	/// the player is still in one and no BattleResultWindow instance is enabled.
	/// </summary>
	private void ButtonOkClick(GameObject go)
	{
		PopUpController.Instance.closePopup();

        BattleResultController.Instance.UpdateShowingBattleResultsFromStack();
		

		if (BattleClient.BattleEntered && !BattleResultWindow.IsOpened)
		{
			BattleClient.ExitBattle();
		}
	}

    /// <summary>
    /// A public wrapper so other code can run the OK-button close path.
    /// </summary>
    public void ClosePopup()
    {
        ButtonOkClick(null);
    }
	
	public void OnDetailsClick()
	{
		if (_detailsContent != null) 
		{
			_detailsContent.SetActive(true);
			// The message reaches any ResetPanelPosition on the details object or its parents,
			// such as BattleResultWindow's. DontRequireReceiver avoids an error when no receiver
			// has it.
			_detailsContent.SendMessageUpwards("ResetPanelPosition", SendMessageOptions.DontRequireReceiver);
		}
		
		_rewardInfoContent.SetActive(false);
	}
	
    public override void OnDisable()
    {
        base.OnDisable();

        // Disabling also moves the result stack on to the next result, just as the OK button does.
        BattleResultController.Instance.UpdateShowingBattleResultsFromStack();
		
		_resultShown = false;

		SoundController.Instance.RemoveBattleResultSoundSource(this);
    }

    /// <summary>
    /// Leaves any current battle (and stops a replay already playing) before requesting the replay
    /// of this result's battle by its id and decorations.
    /// </summary>
    public void OnShowReplayClick(GameObject sender)
    {
        PopUpController.Instance.closePopup();
        if (BattleClient.BattleEntered)
        {
            BattleClient.ExitBattle();
            if (Battle.BattleRepeatController.ReplayIsPlaying)
            {
                Battle.BattleRepeatController.Instance.OnReplayExit();
            }
        }

        Battle.BattleRepeatController.Instance.PlayBattleRepeatRequest(
            _battleId, _battleDecorations, null);
    }

    public void OnShareReplayClick(GameObject sender)
    {

    }
}
