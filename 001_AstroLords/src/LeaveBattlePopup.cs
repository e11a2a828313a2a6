/*
 * Popup for leaving a battle in progress. When retreat is enabled for the battle's preset and type
 * it shows two buttons, otherwise one. Each frame it either counts down the retreat timeout from
 * the battle's start tick or shows that a retreat is already under way. Retreat sends the request
 * and closes the popup, and leaving on autopilot goes through BattleClient.ActivateAndLeave.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using AstroLords.UI.InternalMail;
using Battle;
using Battle.Effects;
using UnityEngine;

public class LeaveBattlePopup : MonoBehaviour
{
	[SerializeField]
	private GameObject _oneButtonParent;

	[SerializeField]
	private GameObject _twoButtonsParent;

	[SerializeField]
	private GameObject _timeoutParent;

	[SerializeField]
	private GameObject _inProcessParent;

	[SerializeField]
	private UILabel _timeoutLabel;

	public static void Show()
	{
		AppFacade.PopUpController.showPopUp("Battle/LeaveBattlePopup");
	}

	/// <summary>
	/// Null when there is no battle instance; otherwise the retreat settings for this battle type.
	/// </summary>
	public static ConfigBattleRetreat.BattleTypeConfig Config
	{
		get
		{
			if (BattleInstance.Instance == null)
			{
				return null;
			}
			// When the alien flag is defined, the lookup also receives the negated IsWithAliens
			// value.
			if (BattleInstance.Instance.WithAliensDefined)
			{
				return ConfigBattleRetreat.Instance.GetBattleTypeConfig(BattleInstance.Instance.Type, !BattleInstance.Instance.IsWithAliens);
			}
			return ConfigBattleRetreat.Instance.GetBattleTypeConfig(BattleInstance.Instance.Type);
		}
	}

	private static bool RetreatEnabled
	{
		get
		{
			// True only if the battle's preset, when it has one, does not forbid retreat and a
			// retreat config exists and is enabled.
			return (string.IsNullOrEmpty(BattleInstance.Instance.PresetName) || !BattlePresetsConfig.BattlePresetConfigsDictionary[BattleInstance.Instance.PresetName].CantRetreat) && LeaveBattlePopup.Config != null && LeaveBattlePopup.Config.Enabled;
		}
	}

	private void OnEnable()
	{
		// Without a config, the child objects keep whatever state they already had.
		if (LeaveBattlePopup.Config == null)
		{
			return;
		}
		base.gameObject.transform.localScale = Vector3.one;
		this._inProcessParent.gameObject.SetActive(false);
		if (LeaveBattlePopup.RetreatEnabled)
		{
			this._oneButtonParent.SetActive(false);
			this._twoButtonsParent.SetActive(true);
		}
		else
		{
			this._oneButtonParent.SetActive(true);
			this._twoButtonsParent.SetActive(false);
		}
	}

	private void Update()
	{
		if (LeaveBattlePopup.Config == null)
		{
			return;
		}
		if (LeaveBattlePopup.RetreatEnabled)
		{
			// Remaining timeout is StartTimeout minus the server ticks elapsed since the battle
			// started; e.g. timeout 30000 and elapsed 12000 leave 18000, and a negative value
			// hides the countdown.
			long num = LeaveBattlePopup.Config.StartTimeout - (AppGlobalVariables.SmoothServerTick - BattleClient.Instance.StartBattleServerTick);
			if (BattleClient.Awaken)
			{
				if (BattleInstance.Instance != null && BattleInstance.Instance.shipManager != null && BattleInstance.Instance.shipManager.CurrentShip != null && BattleInstance.Instance.shipManager.CurrentShip.HasEffect(EffectType.Retreat))
				{
					this._inProcessParent.gameObject.SetActive(true);
				}
				else
				{
					this._inProcessParent.gameObject.SetActive(false);
					if (num < 0L)
					{
						this._timeoutParent.SetActive(false);
					}
					else
					{
						this._timeoutParent.SetActive(true);
						this._timeoutLabel.text = num.ToMinutesSecondsMillisecondsString();
					}
				}
			}
			else
			{
				// Before the battle client is awake, the timeout area is shown with an empty
				// label.
				this._timeoutParent.SetActive(true);
				this._inProcessParent.gameObject.SetActive(false);
				this._timeoutLabel.text = string.Empty;
			}
		}
	}

	public void RetreatClick()
	{
		BattleClient.SendRetreat();
		this.Close();
	}

	public void ActivateAndLeaveAutopilotClick()
	{
		BattleClient.ActivateAndLeave(null);
	}

	private void ButtonCancelClick()
	{
		this.Close();
	}

	private void Close()
	{
		PopUpController.Instance.closePopup();
	}
}
