/*
 * Shows a building's status icons and, on the main building, the shown base's expiry countdown.
 * SetState fills the icon slots and records the building type, which Update then uses every frame
 * to refresh or hide the countdown.
 */
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using Assets.Scripts.Clean.Configuration;
using System.Collections.Generic;
using UnityEngine;

public class BuildingStatusIcon : MonoBehaviour
{
	#region inspector
	[SerializeField] private List<UISprite> _icons;
	[SerializeField] private UILabel _asteroidExpirationLabel;

	[SerializeField] private string _pausedSpriteName;
	[SerializeField] private string _inQueueSpriteName;
	[SerializeField] private string _overlimitSpriteName;
	#endregion

	#region public

	/// <summary>
	/// Active flags fill slots from index 0 in the order paused, over-limit, queued, and the
	/// remaining slots are hidden, so _icons needs three entries if all flags can be set at once.
	/// Example: overlimit and inQueue alone put the over-limit sprite in slot 0 and the queue
	/// sprite in slot 1, and hide the rest.
	/// </summary>
	public void SetState(bool manualPaused, bool autopaused, bool overlimit, bool inQueue, EntityType buildingType)
	{
		int counter = 0;
		bool paused = manualPaused || autopaused;
		if (paused)
		{
			_icons[counter].spriteName = _pausedSpriteName;
			_icons[counter].gameObject.SetActive(true);
			counter++;
		}

		if (overlimit)
		{
			_icons[counter].spriteName = _overlimitSpriteName;
			_icons[counter].gameObject.SetActive(true);
			counter++;
		}

		if (inQueue)
		{
			_icons[counter].spriteName = _inQueueSpriteName;
			_icons[counter].gameObject.SetActive(true);
			counter++;
		}

		for (; counter < _icons.Count; counter++)
		{
			_icons[counter].gameObject.SetActive(false);
		}

		InitExpiration(buildingType);
	}

	public void Update()
	{
		UpdateExpirationLabel();
	}
	#endregion

	#region private

	private EntityType _buildingType;
	private void InitExpiration(EntityType buildingType)
	{
		_buildingType = buildingType;

		if (_asteroidExpirationLabel == null)
		{
			return;
		}

		// Visible only for the main building with a nonzero ExpirationTime; UpdateExpirationLabel
		// may hide it again until expiry is near.
		if (_buildingType != EntityType.MainBuilding || AstroLords.Player.BaseView2.ShownBase.ExpirationTime == 0)
		{
			_asteroidExpirationLabel.gameObject.SetActive(false);
		}
		else
		{
			_asteroidExpirationLabel.gameObject.SetActive(true);
		}
	}

	private void UpdateExpirationLabel()
	{
		if (_buildingType != EntityType.MainBuilding || _asteroidExpirationLabel == null
			|| AstroLords.Player.BaseView2.ShownBase == null
			|| AstroLords.Player.BaseView2.ShownBase.ExpirationTime == 0)
		{
			return;
		}
		long tillExpire = AstroLords.Player.BaseView2.ShownBase.ExpirationTime - AppGlobalVariables.ServerTick;
		// The countdown stays hidden while the remaining ticks are at or above the configured
		// notice interval.
		if (tillExpire >= BasesConfig.Instance.LifetimeExpireUINotificationInAdvanceInterval)
		{
			_asteroidExpirationLabel.gameObject.SetActive(false);
			return;
		}

		_asteroidExpirationLabel.gameObject.SetActive(true);

		_asteroidExpirationLabel.text = tillExpire.ToDayHourMinutesSecondsString(3);
	}
	#endregion
}
