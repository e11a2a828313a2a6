/*
 * Shows deathmatch results as one row per player in a single table, with the winner's name in the
 * header. After the base handling, it sets a localized title built from the battle type name and
 * creates a row for each player. Each row's name gets a "0" prefix for winners and a "1" prefix
 * for others, so a table that orders its children by name lists winners first.
 */
using System.Collections;
using Astrolords.Datatypes;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Common;
using UnityEngine;



public class BattleResultWindowDM : GeneralBattleResultWindow
{
	#region Data
	
	[SerializeField]
	private UILabel _battleTypeLabel;
	[SerializeField]
	private UILabel _battleWinnerLabel;
	
	[SerializeField]
	private GameObject _defeatObject;
	[SerializeField]
	private GameObject _winObject;
	
	[SerializeField]
	private GameObject		 _tableObject;
	[SerializeField]
	private GameObject _itemPrefab;
	

	#endregion
	
	#region Methods
	
	protected override void Reset()
	{
		base.Reset();
		
		// All children of the table are generated rows and are destroyed.
		for(int i = _tableObject.transform.childCount - 1; i >= 0; i--)
			Destroy(_tableObject.transform.GetChild(i).gameObject);
	}
	
    #endregion
	
	protected override void DataHasChanged(string key, CommandData data)
	{
        base.DataHasChanged(key, data);
		gameObject.transform.localScale = Vector3.one;

		// The localization key is built from the enum name. For example, a type of
		// BattleType.BossFight gives "ARENA_BATTLE_RESULT_BossFight".
		_battleTypeLabel.text = AstroLordsLocalization.getValue("ARENA_BATTLE_RESULT_" + 
            ((BattleType)data.GetInt("type")).ToString());
		
		bool isReplay = false;
		if (data.ContainsKey("isReplay")) {
			isReplay = data.GetBool("isReplay");
		}
		ParceUsers(data.GetArray("data"), isReplay);
	}
	
	private void ParceUsers(ArrayList players, bool isReplay)
	{
		foreach(CommandData data in players)
		{
			DrawContainer(data);
			string userName = RowInBattleResultWindow.ParseUserName(data);
			
			// The banner, sound and experience are handled only for the current player, and none
			// of them in a replay, unlike the team and boss windows, which still show the banner
			// in replays.
			if (userName == PlayerModel.CurrPlayer.Name && !isReplay)
			{
				AstroLords.Generals.GeneralController.AddExperianceFromEndOfFightCommand(data);
				
				if (data.GetBool("isWin"))
				{
					BattleResultWinSound();
				}
				else
				{
					BattleResultDefeatSound();
				}
				
				_winObject.gameObject.SetActive(data.GetBool("isWin"));
				_defeatObject.gameObject.SetActive(!data.GetBool("isWin"));
			}
			
			// If several players have isWin, the last one in the array keeps the label.
			if (data.GetBool("isWin")) 
				_battleWinnerLabel.text = userName;
		}
		
		_tableObject.transform.GetComponent<UITable>().repositionNow = true;
	}
	
	private void DrawContainer(CommandData data)
	{	
		// The row is instantiated and then re-parented by hand, so its local position (z of -10)
		// and unit scale are set after parenting.
		GameObject container = (GameObject)ClassUtils.Instantiate(_itemPrefab, false);
		container.transform.parent = _tableObject.transform;
		container.transform.localPosition = new Vector3(0f, 0f, -10);
		container.transform.localScale = Vector3.one;
		
		RowInBattleResultWindow drawer = container.GetComponent<RowInBattleResultWindow>();
		// The table object's RowInBattleWindowContainer is passed as the row's container.
		drawer.InitItem(data, _tableObject.GetComponent<RowInBattleWindowContainer>(), AnotherPrizeType);
		
		//sort
		if(data.GetBool("isWin"))
			container.name = "0" + container.name;
		else
			container.name = "1" + container.name;
	}

}
