/*
 * Lets the player repair ship health by spending minibots from a pool the server supplies. Start
 * requests the pool size, and OnGetShip records current and maximum health. The slider then maps
 * its position onto a health target capped by both the pool and the maximum. Confirming sends the
 * chosen minibot count. On a successful reply, the spent bots become health locally and both
 * health labels refresh.
 */
using UnityEngine;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using AstroLords.Services;
using Assets.Scripts.Client;

public class HangarShipPanel : MonoBehaviour 
{
	[SerializeField]
	UIEventListener _buttonFix;
	[SerializeField]
	UIEventListener _buttonOk;
	[SerializeField]
	UIEventListener _buttonCancel;
	[SerializeField]
	UISlider _slider;
	[SerializeField]
	UILabel _labelHp;
	[SerializeField]
	UILabel _labelHpScene;
	[SerializeField]
	UILabel _labelMaxMiniBots;
	[SerializeField]
	GameObject _group;
	
	int _hp;
	int _maxHp;
	int _miniBots;
	int _maxMiniBots;

	void Awake()
	{
		_buttonFix.onClick += OnButtonFix;
		_buttonCancel.onClick += OnButtonCancel;
		_buttonOk.onClick += OnButtonOk;
		// The repair group starts hidden; the fix button opens it through Show.
		_group.SetActive(false);
	}

	void Start()
	{
		// Server events are subscribed only when connected, while OnDestroy removes them
		// unconditionally. The minibot request's reply arrives in OnGetMiniBots.
		if(!NetworkClient.Instance.IsConnected)
			return;
		NetworkCommandsProcessor.Instance.OnGetShip += OnGetShip;		
		NetworkCommandsProcessor.Instance.OnGetMiniBots += OnGetMiniBots;
		NetworkCommandsProcessor.Instance.OnSetMiniBots += OnSetMiniBots;
		
		NetworkCommandsProcessor.Instance.SendGetMiniBots();
	}

	void OnDestroy()
	{
		NetworkCommandsProcessor.Instance.OnGetShip -= OnGetShip;
		NetworkCommandsProcessor.Instance.OnGetMiniBots -= OnGetMiniBots;
		NetworkCommandsProcessor.Instance.OnSetMiniBots -= OnSetMiniBots;
	}
	#region Events
	void OnButtonFix(GameObject go)
	{
		Show();
	}

	void OnButtonCancel(GameObject go)
	{
		Hide();
	}

	void OnButtonOk(GameObject go)
	{
		print("setting: "+_miniBots);
		NetworkCommandsProcessor.Instance.SendSetMiniBots(_miniBots);
	}

	void OnSliderChange(float value)
	{
		int maxFixHp = GetMaxFixHp();		
		// Example: with _hp 60, _maxHp 100 and _maxMiniBots 25, maxFixHp is 85. A slider value of
		// 0.8 gives currentHp 68, deltaHp 8, restMiniBots 17 and _miniBots 8.
		int currentHp = Mathf.RoundToInt(maxFixHp * value);
		int deltaHp = currentHp - _hp;
		int restMiniBots = _maxMiniBots - deltaHp;
		// This holds only when the slider is below current health; snapping it back keeps the
		// target from going under current health.
		if(restMiniBots > _maxMiniBots)
		{
			_slider.sliderValue = (float)_hp/(float)GetMaxFixHp();
			return;
		}
		else
		{
			_miniBots = _maxMiniBots - restMiniBots;
		}
		UpdateHpLabel(currentHp, maxFixHp);
		_labelMaxMiniBots.text = restMiniBots.ToString();
	}

	void OnGetShip(CommandData data)
	{
		CommandData shipData = data.GetCommandData("shipData");
		print("Ship.OnGetShip "+shipData);
		_hp = shipData.GetInt("health");
		_maxHp = shipData.GetInt("healthLimit");
		// At full health the fix button is hidden, so the repair group can't be opened.
		if(_hp == _maxHp)
		{
			_buttonFix.gameObject.SetActive(false);	
		}
		else
		{
			_buttonFix.gameObject.SetActive(true);	
		}
		UpdateSceneHpLabel(_hp, _maxHp);	
	}
	
	void OnGetMiniBots(CommandData data)
	{
		print("Ship.OnGetBots "+data);
		_labelMaxMiniBots.text = (_maxMiniBots = data.GetInt("minibots")).ToString();
	}

	void OnSetMiniBots(CommandData data)
	{
		print("Ship.OnSetBots "+data);
		if(data.GetBool("success"))
		{
			Hide();
			// Applies the confirmed spend locally: bots turn into health and leave the pool, and
			// the pending count resets to 0.
			_hp+=_miniBots;
			_maxMiniBots-=_miniBots;
			_miniBots = 0;
			UpdateHpLabel(_hp, _maxHp);
			UpdateSceneHpLabel(_hp, _maxHp);
			SyncCommand.Send(null);
			HangarService.Instance.UpdateGeneral();
		}
		else
		{
			Debug.LogError("SetMiniBots FALSE");
			PopUpController.Instance.showAlertWithMessageKey(data.GetString("error"));
		}
	}
	#endregion Events

	#region Helpers
	void UpdateSceneHpLabel(int current, int limit)
	{
		_labelHpScene.text = FormatHpData(current, limit, "[FF0000]HP[-] ");
	}

	void UpdateHpLabel(int current, int limit)
	{
		_labelHp.text = FormatHpData(current, limit);
	}
	
	string FormatHpData(int current, int limit, string prefix = "")
	{
		// The bracket tags are NGUI color markup that grey the slash and then end the color, e.g.
		// 60[999999]/[-]100.
		return prefix + string.Format("{0}[999999]/[-]{1}", current, limit);
	}
	
	int GetMaxFixHp()
	{
		// Top of the slider range is current health plus every available minibot, capped at
		// maximum health.
		int result = _maxMiniBots + _hp;
		return result > _maxHp ? _maxHp : result;
	}

	public void Show()
	{
		// Opens with the slider at current health, so nothing is spent until it is moved.
		_slider.sliderValue = (float)_hp/(float)GetMaxFixHp();
		_group.SetActive(true);
	}

	public void Hide()
	{
		_group.SetActive(false);
	}
	#endregion Helpers
}
