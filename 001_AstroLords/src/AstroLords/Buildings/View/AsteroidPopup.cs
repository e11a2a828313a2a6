/*
 * Popup for the base currently shown in BaseView2: type title, editable name, icon, a summary of
 * buffs and hex counts, a lifetime countdown and action buttons. Show opens the prefab through
 * PopUpController and fills it in; Update refreshes the countdown on every frame. Action buttons
 * appear only on the player's own base, and the countdown, extend and destroy controls appear only
 * when the base Index is above zero. The static prompt helpers can be called from elsewhere: each
 * shows a spending confirmation, sends the request when confirmed and calls onResponse(false) when
 * cancelled.
 */
using System;
using UnityEngine;
using Assets.Scripts.Clean.Configuration;
using Assets.Scripts.GUI.Popups;
using DeuteriumExchangeGUIScripts = Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using AstroLords.Domain;
using AstroLords.Domain.Missions.Result;
using AstroLords.Observers;
using AstroLords.Player;

namespace AstroLords.Buildings.View
{
	public class AsteroidPopup : MonoBehaviour, IObserver
	{
		[SerializeField] private UILabel _typeName;
		[SerializeField] private UIInput _name;
		[SerializeField] private UISprite _ico;
		[SerializeField] private UILabel _buffs;
		[SerializeField] private GameObject _remainingDurationParent;
		[SerializeField] private UILabel _remainingDuration;
		[SerializeField] private GameObject _changeModelParent;
		[SerializeField] private GameObject _extendLifeTimeParent;
		[SerializeField] private GameObject _counterEspionageParent;
		[SerializeField] private GameObject _destroyAsteroidParent;

		public static void Show()
		{
			var popup = PopUpController.Instance.showPopUp("Base/Buildings/AsteroidPopup").GetComponent<AsteroidPopup>();
			popup.UpdateView();
		}

		public void UpdateData(IObservable data)
		{
			UpdateView();
		}

		public void OnClosePressed()
		{
			Close();
		}

		private void Close()
		{
			PopUpController.Instance.closePopup();
		}
		
		private void UpdateView()
		{
			_typeName.text = GetAsteroidTypeName(Player.BaseView2.ShownBase.Type);
			_name.text = Player.BaseView2.ShownBase.Name;
			_ico.spriteName = AtlasManager.GetBaseIconPicName(Player.BaseView2.ShownBase.Type);
			_buffs.text = GetAsteroidTypeInfo(Player.BaseView2.ShownBase.Type);
			_remainingDurationParent.SetActive(Player.BaseView2.ShownBase.Index > 0);
			UpdateRemainingDuration();

			// The model-change button needs both ownership and at least one premium variant for
			// this asteroid type.
			_changeModelParent.SetActive(Player.BaseView2.IsPlayersBase && BuyPremiumAsteroidView.GetPremiumAsteroidVariantsCount(Player.BaseView2.ShownBase.Type) > 0);
			
			_extendLifeTimeParent.SetActive(Player.BaseView2.IsPlayersBase && Player.BaseView2.ShownBase.Index > 0);

			_counterEspionageParent.SetActive(Player.BaseView2.IsPlayersBase && Services.BaseService<BasesService>.instance.isCurrentBaseContainsSpies);

			_destroyAsteroidParent.SetActive(Player.BaseView2.IsPlayersBase && Player.BaseView2.ShownBase.Index > 0);
		}

		private void Update()
		{
			UpdateRemainingDuration();
		}

		/// <summary>
		/// Rebuilds the text on every frame, and only for bases with Index above zero; for other
		/// bases the label keeps whatever text it had.
		/// </summary>
		private void UpdateRemainingDuration()
		{
			if (Player.BaseView2.ShownBase.Index > 0)
			{
				_remainingDuration.text = GetLocalizedRemainingTime(Player.BaseView2.ShownBase.ExpirationTime);
			}
		}

		/// <summary>
		/// The localization key is built from the enum name placed into "Asteroids_{0}_title".
		/// </summary>
		public static string GetAsteroidTypeName(BasesConfig.BaseType baseType)
		{
			return AstroLordsLocalization.getFormat("Asteroids_{0}_title", baseType.ToString());
		}

		/// <summary>
		/// Builds NGUI color-tagged text: each buff container's localized view is appended as it
		/// comes, then the resource hex count and the total hex count derived from mapMaxLines.
		/// Each count is a white title followed by a value in the second color, and a newline is
		/// added only after these two lines.
		/// </summary>
		public static string GetAsteroidTypeInfo(BasesConfig.BaseType baseType)
		{
			string info = string.Empty;
			var buffConfigs = BasesConfig.Instance.GetBaseConfig(baseType).Buffs;
			if (buffConfigs != null)
			{
				foreach (var buffsContainer in buffConfigs)
				{
					info += buffsContainer.GetLocalizedBuffView();
				}
			}

			info += "[FFFFFF]" + AstroLordsLocalization.getValue("RESOURCE_HEXES_COUNT_TITLE") + "[-] [00B4FF]" +
					BasesConfig.Instance.GetBaseConfig(baseType).GetResourcePositions().Count + "\n";

			info += "[FFFFFF]" + AstroLordsLocalization.getValue("HEXES_COUNT_TITLE") + "[-] [00B4FF]" +
					HexBuilder.GetHexesCountByRadius(BasesConfig.Instance.GetBaseConfig(baseType).mapMaxLines) + "\n";

			return info;
		}

		/// <summary>
		/// The remaining time is expirationTime minus the current server tick. Once the tick passes
		/// the expiry time the difference is negative and is formatted as it is.
		/// </summary>
		public static string GetLocalizedRemainingTime(long expirationTime)
		{
			long duration = expirationTime - AppUtils.serverTick;
			return AstroLordsLocalization.insertFormattedText("{key:EXPIRE_LIFE_TIME} " + duration.ToDayHourMinutesSecondsString());
		}

		public void OnChangeAsteroidPressed()
		{
			BuyPremiumAsteroidView.Show();
		}

		public void OnExtendLifeTimePressed()
		{
			// The result is ignored, and the view is refreshed whether or not the extension went
			// through.
			ShowExtendLifeTimePrompt(confirmed => UpdateView());
		}
	    
		public void OnCounterEspionagePressed()
		{
			SendMissionWithCyborgsPopup.ShowCounterEspionage(BaseView2.ShownBaseId, null);
		}

		public void OnRejectAsteroidPressed()
		{
			ShowRejectAsteroidPrompt();
		}

		public void OnAsteroidNameChanged()
		{
			// Sends the text typed in the field. The refresh then writes ShownBase.Name back into
			// the field, so the field shows whatever name the base holds when the callback runs.
			ShowChangeAsteroidNamePrompt(_name.text, changed => UpdateView());
		}
	    
		public static void ShowExtendLifeTimePrompt(Action<bool> onResponse)
		{
			string confirmationQuestion = AstroLordsLocalization.getValue("EXPIRE_SECONDARY_ASTEROID_QUESTION");
			// The localized question may carry a {0} slot for the extended lifetime; text without
			// it is used unchanged and is never passed to string.Format.
			if (confirmationQuestion.Contains("{0}")) {
				confirmationQuestion = string.Format(confirmationQuestion, BasesConfig.Instance.ExtendedLifeTime.ToDayHourMinutesSecondsString());
			}
			SpendingConfirmationPopup.Show(confirmed =>
			{
				if (confirmed)
				{
					// On confirmation, onResponse is passed on to the extend request rather than
					// called here.
					Base.BaseController2.ExtendLifeTime(BaseView2.ShownBaseId, onResponse);
				}
				else
				{
					// A cancel reports false; a null callback is allowed.
					if (onResponse != null)
						onResponse(false);
				}
			}, confirmationQuestion, 
			BasesConfig.Instance.ExtendedLifeTimePrice.Deuterium, CurrencyType.DEUTERIUM);
		}

		/// <summary>
		/// The callback is optional, and the whole RejectAsteroidPrice container is passed as the
		/// cost rather than a single deuterium amount.
		/// </summary>
		public static void ShowRejectAsteroidPrompt(Action<bool> onResponse = null)
		{
			string confirmationQuestion = AstroLordsLocalization.getValue("MAIN_DESTROY_ASTER_CONFIRMATION");
			if (confirmationQuestion.Contains("{0}")) {
				confirmationQuestion = string.Format(confirmationQuestion, BasesConfig.Instance.RejectedAsteroidLifeTime.ToDayHourMinutesSecondsString());
			}
			SpendingConfirmationPopup.Show(confirmed =>
			{
				if (confirmed)
				{
					Base.BaseController2.SendDestroyAsteroid(BaseView2.ShownBaseId, onResponse);
				}
				else
				{
					if (onResponse != null)
						onResponse(false);
				}
			}, confirmationQuestion, BasesConfig.Instance.RejectAsteroidPrice);
		}

		public static void ShowChangeAsteroidNamePrompt(string name, Action<bool> onResponse)
		{
			EntityContainer price = BaseClient.GetChangeAsteroidNamePrice();
			// An empty price means renaming is free, so the confirmation popup is skipped and the
			// confirmed path runs at once.
			if (price.Quantities.Count == 0)
			{
				OnChangeAsteroidNameConfirmed(true, name, onResponse);
			}
			else
			{
				SpendingConfirmationPopup.Show(confirmed =>
				{
					OnChangeAsteroidNameConfirmed(confirmed, name, onResponse);
				}, AstroLordsLocalization.getValue("GAME_CHANGE_ASTEROID_NAME_CONFIRMATION_QUESTION"), price);
			}
		}

		private static void OnChangeAsteroidNameConfirmed(bool confirmed, string name, Action<bool> onResponse)
		{
			if (!confirmed)
			{
				if (onResponse != null)
					onResponse(false);
				return;
			}

			// The price is checked again after confirmation. If the player cannot pay, the
			// shortage popup is shown and false is reported without sending the rename.
			if (!BaseClient.GetChangeAsteroidNamePrice().PlayerHasEnough())
			{
				DeuteriumExchangeGUIScripts.NotEnoughDauterium.ShowPopup();
				if (onResponse != null) onResponse(false);
				return;
			}
	        
			BaseClient.Instance.SendChangeAsteroidName(name, BaseView2.ShownBaseId, onResponse);
		}
	}
}
