/*
 * Shows the repair state of a starbase radar from a StarbaseRadarModel. DataHasChanged first hides
 * the progress bar and the repair-now button, then reveals them or the repair button depending on
 * the broken and repairing flags, and caches the repair window. A once-a-second timer
 * subscription, held while the component is enabled, lets OnUpdate refresh the countdown label and
 * the bar.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using AstroLords.Base.Buildings.Starbase;
using AstroLords.Hangar;
using AstroLords.Player;
using AstroLords.UI;
using System;
using UnityEngine;

public class RadarSlotObserver : BaseRecursiveDataTypeObserverBehaviour<StarbaseRadarModel>
{
	[SerializeField]
	private GameObject _repairButton;

	[SerializeField]
	private UILabel _timeLeft;

	[SerializeField]
	private UISlider _switchingProgressBar;

	[SerializeField]
	private GameObject _repairNowButton;

	private long _endRepairingTime;

	private long _startRepairingTime;

	public override void Dealloc()
	{
		SingleTimer.Instance.OnceASecond -= new Action(this.OnUpdate);
		base.Dealloc();
	}

	public override void OnEnable()
	{
		SingleTimer.Instance.OnceASecond += new Action(this.OnUpdate);
		base.OnEnable();
	}

	public override void OnDisable()
	{
		SingleTimer.Instance.OnceASecond -= new Action(this.OnUpdate);
		base.OnDisable();
	}

	protected override void DataHasChanged(string key, StarbaseRadarModel data)
	{
		base.DataHasChanged(key, data);
		this._switchingProgressBar.gameObject.SetActive(false);
		this._repairNowButton.SetActive(false);
		if (data.broken)
		{
			// Broken but not repairing: the repair button follows the shown base's full-control
			// flag.
			if (!data.repairing)
			{
				this._repairButton.SetActive(BaseView2.ShownBase.FullControl);
			}
			else
			{
				this._repairButton.SetActive(false);
				this._switchingProgressBar.gameObject.SetActive(true);
				this._repairNowButton.SetActive(true);
				this._endRepairingTime = data.GetEndRepairingTime;
				this._startRepairingTime = data.GetStartRepairingTime;
			}
		}
	}

	private void OnUpdate()
	{
		if (this.GetData == null)
		{
			return;
		}
		// Updates only while repairing and strictly before the end tick. Progress is elapsed ticks
		// over total repair ticks, clamped to 0..1.
		if (this.GetData.repairing && this._endRepairingTime > AppUtils.serverTick)
		{
			this._timeLeft.text = DateUtils.getTimeDate(new DateTime().Add(DateUtils.Substract(AppUtils.dateByTimestamp(this._endRepairingTime), AppGlobalVariables.ShownTime)));
			long elapsed = AppUtils.serverTick - this._startRepairingTime;
			long duration = this._endRepairingTime - this._startRepairingTime;
			this._switchingProgressBar.sliderValue = Mathf.Clamp01((float)elapsed / (float)duration);
		}
	}
}
