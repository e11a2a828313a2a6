/*
 * Shows boss-fight results: the boss's stats, the battle duration, the reward pool, the survivor
 * count and one row per non-boss player. DataHasChanged runs the base handling first, then
 * computes the duration and picks the win or defeat banner. It then reads the reward pool and
 * builds the rows. The rows are sorted by whichever prize resource is present, using the two
 * comparers below, which read each player's "resources". Reset clears the counters and destroys
 * every row under the table.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;


public class BattleResultWindowBF : GeneralBattleResultWindow
{
	#region Data
	#region BossInfo
	[SerializeField]
	private UILabel _bossLevelLabel;
	[SerializeField]
	private UILabel _toughnessLabel;
	
	[SerializeField]
	private UILabel _battleTimeLabel;
	[SerializeField]
	private UILabel _damageDealedLabel;
	[SerializeField]
	private UILabel _shipsDestroyedLabel;
	
	[SerializeField]
	private UILabel _creditsPrizeLabel;
	[SerializeField]
	private UILabel _tritiumPrizeLabel;
	
	[SerializeField]
	private UILabel _survivorsLabel;
	
	[SerializeField]
	private GameObject _defeatObject;
	[SerializeField]
	private GameObject _winObject;
	
	[SerializeField]
	private UISprite _bossIco;
	
	#endregion
	[SerializeField]
	private UIDraggablePanel	_dragPanel;
	
	[SerializeField]
	private GameObject		 _tableObject;
	[SerializeField]
	private GameObject _itemPrefab;
	
	[SerializeField]
	private GameObject _creditsPrize;
	[SerializeField]
	private GameObject _tritiumPrize;
	
	/// <summary>
	/// Counts the non-boss players whose isWin is true.
	/// </summary>
	private int _survivorsCount;
	
	/// <summary>
	/// Reward pool amounts. ParcePrizeFond sets each one only when the reward holds that resource,
	/// so otherwise it keeps the zero from Reset.
	/// </summary>
	public int creditsPrize;
	public int tritiumPrize;
	
	/// <summary>
	/// Summed over all boss entries of one result, and zeroed by Reset.
	/// </summary>
	private int frags ;

	#endregion
	
	#region Methods
	
	protected override void Reset()
	{
		base.Reset();
		
		_survivorsCount = 0;
		creditsPrize = 0;
		tritiumPrize = 0;
		_survivorsCount = 0;
		frags = 0;
		
		// Every child of the table is a generated row, so all of them are destroyed.
		for(int i = _tableObject.transform.childCount - 1; i >= 0; i--)
			Destroy(_tableObject.transform.GetChild(i).gameObject);
	}
	
	protected override void DataHasChanged(string key, CommandData data)
	{
		base.DataHasChanged(key, data);
		
		gameObject.transform.localScale = Vector3.one;
		
		//Battle Time
		long time = AppGlobalVariables.ServerTick - data.GetLong("startTime");
		// The elapsed value goes through LocalDateByTimestamp, and only its hour, minute and
		// second are used below.
		DateTime date = AppGlobalVariables.LocalDateByTimestamp(time);
		// The TimeSpan prints as hh:mm:ss, so 1 minute 5 seconds shows as 00:01:05.
		_battleTimeLabel.text = new TimeSpan(date.TimeOfDay.Hours, date.TimeOfDay.Minutes, date.TimeOfDay.Seconds).ToString();
		
		// (Winner/Loser object) Who Win/Lose??

		SetResultIcon(data.GetArray("data"));

		// Must run before ParceUsers, because the row sort and the visible prize column both
		// depend on tritiumPrize.
		ParcePrizeFond(data.GetCommandData("reward"));
		bool isReplay = false;
		if (data.ContainsKey("isReplay")) {
			isReplay = data.GetBool("isReplay");
		}
		ParceUsers(data.GetArray("data"), isReplay);
	}
	
	private void ParcePrizeFond(CommandData data)
	{
		EntityContainer container = new EntityContainer(data);
		
		if (container.ContainsEntityType(EntityType.Credits)) 
			creditsPrize = container.GetQuantityInEntityType(EntityType.Credits);
		
		if (container.ContainsEntityType(EntityType.Tritium)) 
			tritiumPrize = container.GetQuantityInEntityType(EntityType.Tritium);
		
		UpdateTotalCountPrize();
	}
	
	private void ParceUsers(ArrayList players, bool isReplay)
	{
		// ArrayList.Sort sorts in place. The comparers return 1 when x holds more, so the order is
		// ascending: amounts 50, 200 and 10 become 10, 50, 200.
		if (tritiumPrize > 0) {
			players.Sort(new BossFightTritiumPlayerComparer());
		} else {
			players.Sort(new BossFightCreditsPlayerComparer());
		}
		
		// Only one prize column is shown: tritium when the pool has any tritium, credits
		// otherwise.
		_tritiumPrize.SetActive(tritiumPrize > 0);
		_creditsPrize.SetActive(tritiumPrize <= 0);
		
		foreach(CommandData data in players)
		{
			string userName = RowInBattleResultWindow.ParseUserName(data);
			
			// The boss is recognised by the user name "Boss". Its data fills the boss panel and
			// gets no row.
			if (userName == "Boss")
				BossInfo(data);
			else
			{
				if (data.GetBool("isWin")) _survivorsCount++;
				DrawContainer(data);
				
				// Experience is granted only for the current player's own entry, and never while
				// watching a replay.
				if (userName == PlayerModel.CurrPlayer.Name && !isReplay) AstroLords.Generals.GeneralController.AddExperianceFromEndOfFightCommand(data);
			}
		}
		
		_survivorsLabel.text = _survivorsCount.ToString();
		
		_tableObject.transform.GetComponent<UITable>().repositionNow = true;
		// Resets the scroll view so it starts at the top of the new rows.
		_dragPanel.ResetPosition();
	}
	
	/// <summary>
	/// The banner shows a win as soon as any non-boss player has isWin, and the loop returns at the
	/// first such player. If none is found, the method falls through to defeat.
	/// </summary>
	private void SetResultIcon(ArrayList playerData)
	{
		foreach(CommandData data in playerData)
			if (RowInBattleResultWindow.ParseUserName(data) != "Boss" && data.GetBool("isWin"))
		{
			_defeatObject.gameObject.SetActive(false);
			_winObject.gameObject.SetActive(true);
            BattleResultWinSound();
			return;
		}
		
        BattleResultDefeatSound();
		_defeatObject.gameObject.SetActive(true);
		_winObject.gameObject.SetActive(false);
	}
	
	public void DrawContainer(CommandData data)
	{	
		// NGUITools.AddChild instantiates the row prefab as a child of the table.
		GameObject container = NGUITools.AddChild(_tableObject, _itemPrefab, false);
		RowInBattleResultWindow drawer = container.GetComponent<RowInBattleResultWindow>();
		
		// No team container is passed, so these rows are not tied to team totals.
		drawer.InitItem(data, null, AnotherPrizeType);
	}
	
	private void BossInfo(CommandData data)
	{
		_bossLevelLabel.text = data.GetInt("level").ToString();
		// Frags add up over boss entries, while the other labels show the last boss entry read.
		frags += data.GetInt("frags");
		_shipsDestroyedLabel.text = frags.ToString();
		_damageDealedLabel.text = data.GetInt("damage").ToString();
		_toughnessLabel.text = data.GetInt("minibots").ToString();
		
		SetBossIcon(data.GetInt("level"));
	}
	
	private void SetBossIcon(int level)
	{
		// The level is the key into ConfigBoss.BossDictionary. A ship type other than the three
		// listed leaves the previous sprite name in place.
		if (ConfigBoss.BossDictionary[level].TypeShip == AstroLords.Domain.ShipType.BOSS_FIRST) {
			_bossIco.spriteName = "boss_ico1";
		}
		else if (ConfigBoss.BossDictionary[level].TypeShip == AstroLords.Domain.ShipType.BOSS_SECOND) {
			_bossIco.spriteName = "boss_ico2";
		}
		else if (ConfigBoss.BossDictionary[level].TypeShip == AstroLords.Domain.ShipType.BOSS_THIRD) {
			_bossIco.spriteName = "boss_ico3";
		}
		_bossIco.MakePixelPerfect();
		// The icon is enlarged by 1.253 after being sized to its sprite by MakePixelPerfect.
		_bossIco.transform.localScale *= 1.253f;
	}
	
	public void UpdateTotalCountPrize()
	{
		_creditsPrizeLabel.text = creditsPrize.ToString();
		_tritiumPrizeLabel.text = tritiumPrize.ToString();
	}
	#endregion
}

/// <summary>
/// Orders players in ascending order of the credits in their "resources" data. Equal amounts
/// compare as 0.
/// </summary>
public class BossFightCreditsPlayerComparer : IComparer
{
	public int Compare (CommandData x, CommandData y)
	{
		EntityContainer xContainer = new EntityContainer(x.GetCommandData("resources"));
		EntityContainer yContainer = new EntityContainer(y.GetCommandData("resources"));
		
		int xValue = xContainer.GetQuantityInEntityType(EntityType.Credits);
		int yValue = yContainer.GetQuantityInEntityType(EntityType.Credits);
		
		if (xValue > yValue) return 1;
		else if (xValue < yValue) return -1;
		else return 0;
	}
	
	/// <summary>
	/// This is the non-generic IComparer entry point that ArrayList.Sort calls. It casts both items
	/// to CommandData and forwards them to the typed overload.
	/// </summary>
	public int Compare (object x, object y)
	{
		return Compare(x as CommandData, y as CommandData);
	}
}

/// <summary>
/// Same ordering as the credits comparer, but by tritium amount.
/// </summary>
public class BossFightTritiumPlayerComparer : IComparer
{
	public int Compare (CommandData x, CommandData y)
	{
		EntityContainer xContainer = new EntityContainer(x.GetCommandData("resources"));
		EntityContainer yContainer = new EntityContainer(y.GetCommandData("resources"));
	
		int xValue = xContainer.GetQuantityInEntityType(EntityType.Tritium);
		int yValue = yContainer.GetQuantityInEntityType(EntityType.Tritium);
		
		if (xValue > yValue) return 1;
		else if (xValue < yValue) return -1;
		else return 0;
	}
	
	public int Compare (object x, object y)
	{
		return Compare(x as CommandData, y as CommandData);
	}
}
