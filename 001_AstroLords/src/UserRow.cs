/*
 * One row of the battle player list. Show binds the row to a ship id and sets the name in the team
 * color. Update polls the ship each frame and rewrites the HP, shield and frag labels only when
 * their values change. Clicking the row centers the battle camera on the ship.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Battle;
using Battle;

public class UserRow : UnityEngine.MonoBehaviour
{
	public UILabel UserName;

	public UILabel ShipStats;

	public UILabel Frags;
	
	private long _shipId = 0;	
	private int _shownFrags;
	private int _shownHP;
	private int _shownShield;
	
	private ShipBase GetShip()
	{
		return ShipManager.Instance.GetShip(_shipId, true);
	}

	public void Show(long shipId)
	{		
		_shipId = shipId;		
		var ship = GetShip();		
		UserName.text = ship.ShownShipName;
		UserName.color = AppGlobalConstants.GetTeamColor(ship.UserTeam);
		// -1 marks the labels as not yet drawn, so the next Update rewrites them.
		_shownFrags = -1;
		_shownHP = _shownShield = -1;
	}

	public void OnClick()
	{
		var ship = GetShip();
		if (ship != null)
		{
			BattleCameraController.Instance.CenterCameraOn(ship.Position);		
		}
	}

	void Update()
	{
		if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null)
			return;
		
		var ship = GetShip();
		
		// A missing or destroyed ship is shown as 0/0, and the name stays gray until Show is
		// called again.
		if (ship == null || ship.IsDestroyed)
		{
			ShowHP(0, 0);
			return;
		}

		ShowHP(ship.CurrHP, ship.CurrShieldHP);

		if (Frags != null && _shownFrags != ship.FragsCount)
		{
			Frags.text = ship.FragsCount.ToString();
			_shownFrags = ship.FragsCount;
		}
	}

	private void ShowHP(int hp, int shield)
	{
		if (_shownHP == hp && _shownShield == shield)
			return;
		
		_shownHP = hp;
		_shownShield = shield;
		
		ShipStats.text = string.Format("[00FF00]{0}[000000]//[00FFFF]{1}", hp, shield);

		if (hp == 0)
		{
			UserName.color = UnityEngine.Color.gray;
		}
	}
}
