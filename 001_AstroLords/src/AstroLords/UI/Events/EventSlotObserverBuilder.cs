/*
 * Renders one event row. Build stores the event data and fills, in order, the brief header, the
 * expandable description area, the sender block and the union and counter-espionage controls. If a
 * tween button exists, it then raises OnEventShown after half a second. Button handlers act on the
 * stored data through the diplomacy and event services, and checkbox changes are reported back to
 * the owning table. While enabled, the slot listens for diplomacy changes and rebuilds itself for
 * union offers. Avatar downloads finish asynchronously and are dropped if the slot was destroyed
 * in the meantime.
 */
using System;
using System.Collections;
using AstroLords.Domain.Events;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.UI.Events
{
	public class EventSlotObserverBuilder : BaseObserverBuilder<EventsModel>, EditModeView.IItem
	{
		/// <summary>
		/// Minimum depth, in local units, of the expandable area: the footer is never placed higher
		/// than -150, even for a short description.
		/// </summary>
		private const int DEFAULT_TWEENER_HEIGHT = 150;
		public UnityEngine.GameObject tweenButton;

		[SerializeField]
		private UISprite _advisorIcon;
		[SerializeField]
		private UILabel  _title;
		[SerializeField]
		private UILabel  _date;
		[SerializeField]
		public  UICheckbox _checkBox;

		[SerializeField]
		private UISprite _advisorBigIcon;
		[SerializeField]
		private UILabel  _description;

		[SerializeField]
		private UISlicedSprite _resourceIcon;
		[SerializeField]
		private UILabel        _resourceText;

		[SerializeField]
		private UISprite        _sourceIcon;
		[SerializeField]
		private UISlicedSprite  _sourceInfoIcon;

		[SerializeField]
		private UnityEngine.GameObject _userBlock;
		[SerializeField]
		private UILabel                _username;
		[SerializeField]
		private UITexture              _userAvatar;

		[SerializeField]
		private UnityEngine.GameObject _footer;
		[SerializeField]
		private UISlicedSprite         _tweenerBodyBackgroundSprite;

		public                  bool IsChecked;

		private BaseEventItemData _data;

		[SerializeField]
		private GameObject _acceptEspionageParent;
		[SerializeField]
		private GameObject _respondToUnionParent;
		[SerializeField]
		private WaitingArrowWithBlackout _acceptUnionWaiting;
		[SerializeField]
		private WaitingArrowWithBlackout _denyUnionWaiting;

		private EventsTableObserverBuilder _eventsView;

		/// <summary>
		/// Shared by every slot; receives the event id and the tween button half a second after a
		/// build.
		/// </summary>
		public static System.Action<string, GameObject> OnEventShown;

		/// <summary>
		/// Set in OnDestroy so that a late avatar callback skips touching the widget.
		/// </summary>
		private bool _destroyed;
		/// <summary>
		/// Created on the first avatar arrival and reused for later textures on this slot.
		/// </summary>
		private Material _avatarMaterial;
		/// <summary>
		/// Raised with the event id when the tween button of any slot is pressed.
		/// </summary>
		public static System.Action<string> OnEventTweenButtonPressed;
		/// <summary>
		/// Prevents adding the diplomacy handler twice, or removing it when it was never added.
		/// </summary>
		private bool _subscribedToEvent;

		[SerializeField]
		EditModeView.EditableView _editable;


		public string EventId
		{
			// Valid only after Build has stored data; before that _data is null.
			get { return _data.eventInfo.id; }
		}

		public override void InitWithModel(EventsModel model)
		{
			base.InitWithModel(model);
		}

		public override void Dealloc()
		{
			base.Dealloc();
		}

		/// <summary>
		/// Can run again on the same slot, as OnDiplomacyChanged does, so both waiting indicators
		/// are hidden first to clear state left by an earlier response.
		/// </summary>
		public void Build(BaseEventItemData data, EventsTableObserverBuilder eventsView)
		{
			_eventsView = eventsView;
			if (_acceptUnionWaiting != null)
				_acceptUnionWaiting.Hide();
			if (_denyUnionWaiting != null)
				_denyUnionWaiting.Hide();
			_data = data;
			HandleBriefBlock(data);
			HandleTweenerBlock(data);
			// Must run after HandleTweenerBlock because it overrides the source icon visibility
			// chosen there.
			HandleUserBlock(data);
			HandleUnionOffer(data.eventInfo);
			HandleCounterEspionage(data.eventInfo);

			if (_checkBox != null)
			{
				_checkBox.isChecked = data.eventInfo.IsChecked;
			}

			// The coroutine runs on a shared MonoBehaviour instance, so it keeps going when this
			// object is disabled; WaitAndFireEventShown checks activity itself.
			if (tweenButton != null)
				MonoBehaviourInstance.Instance.StartCoroutine(WaitAndFireEventShown());
		}

		IEnumerator WaitAndFireEventShown()
		{
			yield return new WaitForSeconds(0.5f);
			// The slot may have been deactivated during the wait, so the id is read from _data at
			// fire time.
			if (OnEventShown != null && gameObject != null && gameObject.activeInHierarchy)
				OnEventShown(_data.eventInfo.id, tweenButton);
		}

		private void HandleBriefBlock(BaseEventItemData buildData)
		{
			// A layout without a title label has no brief header, so the whole block is skipped,
			// including the advisor icon.
			if (_title == null)
			{
				return;
			}

			_advisorIcon.spriteName = AtlasManager.GetAdvisorPicName(buildData.localizationInfo.Advisor);
			if (_advisorBigIcon != null)
			{
				_advisorBigIcon.spriteName = AtlasManager.GetAdvisorPicName(buildData.localizationInfo.Advisor);
				_advisorBigIcon.MakePixelPerfect();
				// The clamp runs after MakePixelPerfect, so it starts from the sprite's native
				// size, with 120 by 120 as the bounds.
				NGUIUtils.ClampSpriteScaleRelatively(_advisorBigIcon, 120f, 120f);
			}

			_title.text = buildData.localizationInfo.Title;

			if (_date != null)
			{
				_date.text = DateUtils.getDateWithTime(buildData.eventInfo.time);
			}
		}

		private void HandleTweenerBlock(BaseEventItemData buildData)
		{
			if (_advisorBigIcon)
			{
				_advisorBigIcon.spriteName = AtlasManager.GetAdvisorPicName(buildData.localizationInfo.Advisor);
			}

			if (_description != null)
			{
				_description.text = buildData.localizationInfo.Description;
			}

			if (_resourceIcon != null)
			{
				// The resource widgets and the source-info icon are hidden here, and nothing in
				// this class shows them again.
				_resourceIcon.gameObject.SetActive(false);
			}

			if (_resourceText != null)
			{
				_resourceText.gameObject.SetActive(false);
			}

			if (_sourceIcon != null)
			{
				if (!string.IsNullOrEmpty(buildData.GetAssociatedPicName()))
				{
					_sourceIcon.gameObject.SetActive(true);
					_sourceIcon.atlas = AtlasManager.GetAtlasByName(buildData.GetAssociatedPicAtlas());
					_sourceIcon.spriteName = buildData.GetAssociatedPicName();
					_sourceIcon.MakePixelPerfect();
				}
				else
				{
					_sourceIcon.gameObject.SetActive(false);
				}
				NGUIUtils.ClampSpriteScaleRelatively(_sourceIcon, 126f, 126f);
			}

			if (_sourceInfoIcon != null)
			{
				_sourceInfoIcon.gameObject.SetActive(false);
			}


			if (_description != null)
			{
				// The description's bottom edge is its y position minus relative height times font
				// size. Example: at y -40 with relative height 3 and font size 24, the edge is -40
				// - 72 = -112, and Mathf.Min turns that into -150. At y -100 the same text gives
				// -172, which is kept.
				float desc_yPos = _description.transform.localPosition.y;
				float desc_height = _description.relativeSize.y * _description.font.size;
				float buildTile_y = desc_yPos - desc_height;
				buildTile_y = Mathf.Min(-DEFAULT_TWEENER_HEIGHT, buildTile_y);
				Vector3 newPos = new Vector3(0, buildTile_y, 0);

				if (_footer != null)
					_footer.transform.localPosition = newPos;

				if (_tweenerBodyBackgroundSprite != null)
				{
					// The background's y scale equals the footer's distance below the top, so the
					// background grows with the description and is never shorter than 150.
					Vector3 newScale = new Vector3(_tweenerBodyBackgroundSprite.transform.localScale.x,
						Math.Abs(buildTile_y),
						_tweenerBodyBackgroundSprite.transform.localScale.z);
					_tweenerBodyBackgroundSprite.transform.localScale = newScale;
				}
			}
		}

		private void HandleUserBlock(BaseEventItemData data)
		{
			var info = data.eventInfo;
			// The user block appears only when the event names a user and has no associated
			// picture. Otherwise the source icon is turned on, even if HandleTweenerBlock hid it
			// for lacking a picture.
			if (string.IsNullOrEmpty(info.username) || !string.IsNullOrEmpty(data.GetAssociatedPicName()))
			{
				if (_sourceIcon != null)
					_sourceIcon.gameObject.SetActive(true);
				if (_userBlock != null)
					_userBlock.SetActive(false);
			}
			else
			{
				if (_sourceIcon != null)
					_sourceIcon.gameObject.SetActive(false);
				if (_userBlock != null)
					_userBlock.SetActive(true);

				if (_username != null)
				{
					_username.text = info.username;
					// Real players get their own avatar, looked up by name. Other player types get
					// the alien avatar and an ALIEN_ASTEROID prefix on the label.
					if (info.playerType == Domain.Diplomacy.PlayerType.USER)
					{
						BaseService<AvatarDownloadService>.instance.GetAvatarTextureByName(info.username, onUserAvatarDownloaded);
						_username.text = info.username;
					}
					else
					{
						BaseService<AvatarDownloadService>.instance.GetAlienAvatarTexture(onUserAvatarDownloaded);
						_username.text = AstroLordsLocalization.getValue("ALIEN_ASTEROID") + " " + info.username;
					}
				}
			}
		}

		private void HandleUnionOffer(BaseEventInfo info)
		{
			// The respond buttons appear only for union offers that the diplomacy service still
			// holds from that user. They are re-evaluated when the slot is rebuilt or
			// OnUnionOfferRespond runs.
			GameObjectUtils.setActive(_respondToUnionParent, info.type == EventsType.UNION_OFFER
			                                && BaseService<DiplomacyService>.instance.HasUnionOfferFrom(info.username));
		}

		private void HandleCounterEspionage(BaseEventInfo info)
		{
			// Only a sabotage start event shows the counter-espionage button.
			GameObjectUtils.setActive(_acceptEspionageParent, info.type == EventsType.START_SABOTAGE);
		}

		private void onUserAvatarDownloaded(Texture texture, string avatarOwnerName)
		{
			// Unity's overloaded == makes this == null true once the component is destroyed, which
			// matters because the download can finish after the slot is gone.
			if (this == null || _userAvatar == null)
			{
				return;
			}

			if (_destroyed)
			{
				return; // Could happen and NGUI logs this error: AddWidget() called on a destroyed panel that still has widgets.
				// Silently skip the texture assignment in such cases.
			}

			if (_avatarMaterial == null)
			{
				// A new material built from the widget's shader, so each slot's avatar texture is
				// set on its own material instance.
				_avatarMaterial = new Material(_userAvatar.shader);
			}
			_userAvatar.material = _avatarMaterial;
			_userAvatar.mainTexture = texture;
		}

		private void OnDestroy()
		{
			_destroyed = true;
		}

		private void onEventDeleteClick()
		{
			BaseService<EventService>.instance.deleteEvent(_data.eventInfo.id);
		}

		/// <summary>
		/// For a union offer this sends an acceptance and deletes the event at once, without
		/// waiting for the reply. For a sabotage start it opens counter-espionage against the
		/// sender if the shown base has any spy, and otherwise shows a not-enough-spies alert.
		/// </summary>
		private void onBtnAcceptUnionClick()
		{
			if (_data.eventInfo.type == EventsType.UNION_OFFER)
			{
				_acceptUnionWaiting.ShowWaiting();
				// The Hide passed here and OnUnionOfferRespond both clear the indicator; the
				// responder also re-checks whether the respond buttons stay visible.
				BaseService<DiplomacyService>.instance
					.UnionRespondToOffer(_data.eventInfo.username, true, _acceptUnionWaiting.Hide)
					.AddResponder(new Responder(OnUnionOfferRespond));
				BaseService<EventService>.instance.deleteEvent(_data.eventInfo.id);
			}
			if (_data.eventInfo.type == EventsType.START_SABOTAGE)
			{
				if (Player.PlayerModel.CurrPlayer.EntitiesCount(EntityType.Spy, Player.BaseView2.ShownBaseId) == 0)
				{
					PopUpController.Instance.showAlertWithMessageKey(Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughSpies);
				}
				else
				{
					DiplomacyController.showCounterEspionageByUserName(_data.eventInfo.username);
				}
			}
		}

		private void OnUnionOfferRespond(Response response)
		{
			_acceptUnionWaiting.Hide();
			_denyUnionWaiting.Hide();
			HandleUnionOffer(_data.eventInfo);
		}

		/// <summary>
		/// Unlike accepting, declining leaves the event in the list; only the response handler
		/// re-checks the buttons.
		/// </summary>
		private void onBtnNotAcceptUnionClick()
		{
			if (_data.eventInfo.type == EventsType.UNION_OFFER)
			{
				_denyUnionWaiting.ShowWaiting();
				BaseService<DiplomacyService>.instance
					.UnionRespondToOffer(_data.eventInfo.username, false, _denyUnionWaiting.Hide)
					.AddResponder(new Responder(OnUnionOfferRespond));
			}
		}

		private void onCheckboxClick(bool isChecked)
		{
			// The table records the new state on the event and recomputes the select-all checkbox.
			_eventsView.OnEventCheckboxChanged(_data, isChecked);
		}

		public void OnTweenPressed()
		{
			if (OnEventTweenButtonPressed != null)
				OnEventTweenButtonPressed(_data.eventInfo.id);
		}

		void OnDisable()
		{
			// The subscription follows the enabled state, so a disabled slot does not rebuild on
			// diplomacy changes.
			UnSubscribeDiplomacyChanges();
		}

		void OnEnable()
		{
			SubscribeDiplomacyChanges();
		}

		private void SubscribeDiplomacyChanges()
		{
			if (_subscribedToEvent || !enabled)
				return;
			_subscribedToEvent = true;
			DiplomacyService.OnDiplomacyChange += OnDiplomacyChanged;
		}

		private void UnSubscribeDiplomacyChanges()
		{
			if (!_subscribedToEvent)
				return;
			_subscribedToEvent = false;
			DiplomacyService.OnDiplomacyChange -= OnDiplomacyChanged;
		}

		void OnDiplomacyChanged()
		{
			// Slots that were never built, or are hidden, are skipped. Rebuilding a union offer
			// refreshes its respond buttons against the new diplomacy state.
			if (_data == null || _data.eventInfo == null || !enabled || !gameObject.activeInHierarchy)
				return;
			if (_data.eventInfo.type == EventsType.UNION_OFFER)
			{
				Build(_data, _eventsView);
			}
		}

		protected override void UnregisterEventHandlers()
		{
			base.UnregisterEventHandlers();
			// The base teardown path also removes the diplomacy handler, so a deallocated slot
			// stops rebuilding.
			UnSubscribeDiplomacyChanges();
		}

		public void OnDetailsPressed()
		{
			AstroLords.Quests.EventsQuestsView.Instance.OnEventDetailsPressed(_data);
		}

		#region EditMode

		/// <summary>
		/// The edit-mode wrapper that the table's EditModeView collects from each shown slot.
		/// </summary>
		public EditModeView.EditableView Editable
		{
			get { return _editable; }
		}
		#endregion
	}
}
