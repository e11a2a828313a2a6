/*
 * Shows a ship's status beside it. SetShip binds a ship, points the auto-positioning at its
 * transform, colours the health bar and title, and draws once immediately. Update then keeps the
 * retreat or post-join immortality countdown, the HP and the dispel indicator current.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Tutorial;
using Battle;
using UnityEngine;


public class ShipGUI : MonoBehaviour {

	[SerializeField]
	UISprite _healthbar;
	[SerializeField]
	UILabel _shownHP;
	[SerializeField]
	UILabel _shipTitle;

	[SerializeField]
	private GameObject _retreatParent;
	[SerializeField]
	private UILabel _retreatRemainigTime;

	[SerializeField]
	private GameObject _dispellParent;

	[SerializeField]
	GuiPanelAutoPosition _shipPositioning;

	/// <summary>
	/// Last HP drawn; the bar and label are rewritten only when the shown HP differs. Because it
	/// starts at 0, a ship first shown with 0 HP leaves both as they were.
	/// </summary>
	private int _shownHPValue;
	protected ShipBase _ship { get; private set; }

	public virtual void SetShip(ShipBase ship)
	{
		if (_ship == ship)
		{
			return;
		}
		_ship = ship;

		if (_shipPositioning != null)
		{
			_shipPositioning.shipRootTransform = _ship.transform;
		}

		Color teamColor = BattleInstance.Instance.GetFriendEnemyColor(_ship.Id);

		if (_healthbar != null)
		{
			Color healthColor;
			if (_ship.IsCurrent)
			{
				healthColor = Color.green;
			}
			else
			{
				healthColor = AppGlobalConstants.GetTeamColor(_ship.UserTeam);
			}
			// The current ship's bar is green and other ships use their team colour; the bar's
			// existing alpha is kept.
			healthColor.a = _healthbar.color.a;
			_healthbar.color = healthColor;
		}

		if (_shipTitle != null)
		{
			_shipTitle.text = _ship.ShownShipName;
			_shipTitle.color = teamColor;
		}

		// Draws immediately so the new ship's values appear without waiting a frame.
		Update();

		InitTutorialArrow();
	}

	protected virtual void OnDisable()
	{
		// Clearing the ship lets a later SetShip with the same ship pass the equality check and
		// bind again.
		_ship = null;
	}

	private void InitTutorialArrow()
	{
		if (_ship.IsCurrent)
		{
			//скрывающиеся туториалы активируются сложной системой
			return;
		}

		// The name is ALLY_ or ENEMY_, decided by comparing the ship's team with the player team,
		// then the ship type. The first other control among the children, inactive ones included,
		// gets that name plus _ARROW.
		string showableName = string.Format("{0}_{1}", _ship.UserTeam == BattleInstance.Instance.shipManager.PlayerTeam ? "ALLY" : "ENEMY", _ship.Type.ToString());
		TutorialShowableControl tutorialBackgroundSizeControl = GetComponent<TutorialShowableControl>();
		if (tutorialBackgroundSizeControl != null)
		{
			tutorialBackgroundSizeControl.SetShowableName(showableName);
		}

		showableName = showableName + "_ARROW";
		TutorialShowableControl tutorialSizeControl = null;
		foreach (TutorialShowableControl control in GetComponentsInChildren<TutorialShowableControl>(true))
		{
			if (control != tutorialBackgroundSizeControl)
			{
				tutorialSizeControl = control;
				break;
			}
		}
		if (tutorialSizeControl != null)
		{
			tutorialSizeControl.SetShowableName(showableName);
		}
	}

	protected virtual void Update()
	{
		if (_ship == null)
		{
			return;
		}
		
		var immortality = _ship.GetEffect(Battle.Effects.EffectType.ImmortalityAfterJoin);

		bool isRetreating = _ship.IsRetreating || immortality != null;

		if (_retreatParent != null && _retreatParent.activeSelf != isRetreating)
		{
			_retreatParent.SetActive(isRetreating);
		}

		if (isRetreating && _retreatRemainigTime != null)
		{
		    // Remaining time is the end tick minus the server tick, taken from the retreat when
		    // retreating and otherwise from the immortality effect.
		    long endTick = _ship.IsRetreating ? _ship.RetreatEndTime : immortality.endTime;
            _retreatRemainigTime.text = (endTick - AppGlobalVariables.ServerTick).ToDayHourMinutesSecondsString(3);
		}

		int shownHP = _ship.View.ShownHP;
		if (_shownHPValue != shownHP && _healthbar!=null && _shownHP!=null)
		{
		    _shownHPValue = shownHP;
			_healthbar.fillAmount = (float)_ship.View.ShownHP / _ship.MaxHP;
			_shownHP.text = _shownHPValue.ToString();
		}

		if (_dispellParent != null && _dispellParent.activeSelf != _ship.DispelExists)
		{
			_dispellParent.SetActive(_ship.DispelExists);
		}
	}
}
