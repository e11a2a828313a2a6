/*
 * Drives the profile popup. It loads personal and profile data into a bound ProfileModel for
 * either the current player or another player, and handles gifts, battle replays and avatar
 * upload. Show sets the displayed name and opens the popup; the popup's Init then decides between
 * own and other profile and starts the requests. Responses fill the model, and most of them return
 * early once OnDestroy has nulled it. Instance and ProfileIsDownloading are static, so static
 * replay callbacks reach the latest initialized controller through Instance.
 */
using System.Collections.Generic;
using AstroLords.Commands;
using AstroLords.Commands.Profile;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Profile;
using AstroLords.Player;
using AstroLords.Premium;
using AstroLords.Services;
using AstroLords.UI;
using AstroLords.UI.Premium;
using AstroLords.UI.Profile.Domain;
using Assets.Scripts.AstroLords.Config;
using System;
using UnityEngine;

public class ProfileController : BaseSceneController, IPopUpHandler, IPopUpStartHandler
{
	//Fields
	[SerializeField] ProfileModel _model;
	[SerializeField] private WaitingArrowWithBlackout _waiting;
	[SerializeField] ProfileView _view = new ProfileView();

	public static ProfileController Instance { get; private set; }


	public void OnStart(object[] args)
	{
	}

	/// <summary>
	/// @param playerName Имя пользователя, чей профиль нужно отобразить. Если его не передать, то отобразится собственный профиль.
	/// </summary>
	public static void Show(string playerName, bool openReplays)
	{ 
		// A null or empty name means the current player; for example, null with a current player
		// named "Nova" gives "NOVA".
		ProfileView2.ShownPlayer = (String.IsNullOrEmpty(playerName) ? PlayerModel.CurrPlayer.Name : playerName).ToUpper();

		ProfileController controller = PopUpController.Instance.showPopUp("Profile/ProfilePopup").GetComponent<ProfileController>();
		controller.Init(playerName, openReplays);
	}
	public static void Show(string playerName)
	{
		Show(playerName, false);
	}

	protected override void Init()
	{
		base.Init();

		// Also replaces the facade with one built for this controller and the new model.
		_model = initWithModel<ProfileModel>();

		// Unsubscribed in OnDisable; the gift subscription in Init(string, bool) is instead
		// removed in OnDestroy.
		ProfileService.OnProfileChangeName += OnProfileChangeName;

		Instance = this;
	}

	public override void OnDisable()
	{
		ProfileService.OnProfileChangeName -= OnProfileChangeName;
		base.OnDisable();
	}

	T initWithModel<T>() where T : IBindable, new()
	{
		var model = Binding.init<T>();
		_facade = new AppFacade(this, model);

		return model;
	}

	public string PlayerName { get; private set; }

	public bool IsOwnProfile { get; private set; }

	public void Init(string userName, bool shouldOpenReplays)
	{
		if (String.IsNullOrEmpty(userName))
		{
			userName = PlayerModel.CurrPlayer.Name;
		}
		PlayerName = userName;
		// The comparison is case-insensitive because both names are upper-cased first.
		IsOwnProfile = PlayerModel.CurrPlayer.Name.ToUpper().Equals(userName.ToUpper());

		ProfileService.OnGiftReceived += OnGiftNotification;

		GetAllData(userName);

		// The replay request is sent, and its popup opened, without waiting for the profile data.
		if (shouldOpenReplays)
		{
			GetBattleRepeates();
			PopUpController.Instance.showPopUp("Profile/ProfileBattlesReplayPopUp");
		}
	}

	public ProfileModel Model
	{
		get
		{
			return _model;
		}
	}

	public static bool ProfileIsDownloading { get; private set; }
	private void GetAllData(string userName)
	{
		// For an own profile, only the personal-data reply or failure clears this flag. For
		// another player's profile, the other-profile reply clears it. onFault also clears it.
		ProfileIsDownloading = true;

		if (IsOwnProfile)
		{
			GetPersonalData();
			GetProfileData();
		}
		else
		{
			GetOtherPersonalData(userName);
			GetOtherProfile(userName);
		}
	}

	public void OnUploadAvatar(string avatar)
	{
		ChangeAvatarController.SelectAvatar(avatar, null);

		FrameController.Instance.CloseFrame();
		// The custom avatar price is deducted locally; the reply of the avatar request is not
		// awaited.
		PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, ConfigController.Instance.getConfig<ProfileConfig>().customAvatarPrice);
		PopUpController.Instance.closePopup();
	}

	public List<LordInfo> GetHangar()
	{
		return _model.Lords;
	}

	/// <summary>
	/// True after OnDestroy; the response handlers check it before touching the model.
	/// </summary>
	private bool assertDealloced
	{
		get { return null == _model; }
	}
	public static void SaveBattleRepeat(string id, string name)
	{
		AstroLords.Services.AsyncToken token = AstroLords.Services.AppService.ProfileService.SaveBattleRepeat(id, name);
		// Without a live controller, the save still goes out but its result and errors are not
		// handled.
		if(Instance != null)
			token.AddResponder(new AstroLords.Services.Responder(Instance.OnSaveBattleRepeatResponse, Instance.onFault));
		
	}

	public void GetBattleRepeates()
	{
		if (assertDealloced) return;
		AstroLords.Services.AppService.ProfileService.GetBattleRepeats(PlayerName).AddResponder(new AstroLords.Services.Responder<ProfileGetBattleRepeatsCommandResponse>(OnGetBattleRepeatesResponse, onFault));
	}

	private void OnGetBattleRepeatesResponse(ProfileGetBattleRepeatsCommandResponse response)
	{
		if (_model == null) return;
		_model.SavedRepeats = response.savedRepeats;
		_model.RecentlyFinishedRepeats = response.recentlyFinishedRepeats;
	}

	public static void DeleteBattleRepeat(RepeatInfo battleRepeat)
	{
		AppService.ProfileService.DeleteBattlerRepeat(battleRepeat).
            AddResponder<DeleteBattlerRepeatResponse>(new ResponderResultHandler<DeleteBattlerRepeatResponse>(OnDeleteBattleResponse),
                new ResponderFaultHandler(OnDeleteBattleResponseFault));
	}

	static void OnDeleteBattleResponse(DeleteBattlerRepeatResponse response)
	{
		if (Instance == null || Instance._model == null) return;
		Instance._model.SavedRepeats.Remove(response.deletedRepeat);
		// Reassigning the same list runs the SavedRepeats setter after the in-place removal.
		Instance._model.SavedRepeats = Instance._model.SavedRepeats;
	}

	public static void OnDeleteBattleResponseFault(ServiceException exception)
	{
		var message = exception.ToString();
		PopUpController.Instance.showAlertWithServerErrorMessage(message);
	}

	public void OnSaveBattleRepeatResponse(AstroLords.Services.Response response)
	{
		PopUpController.Instance.showAlertWithMessageKey("REPLAY_SAVED");
		// After a save, the replay list is fetched again instead of being updated locally.
		GetBattleRepeates();
	}

	private void OnProfileChangeName(string oldName, string userName, bool isOwn)
	{
		GetPersonalData();
	}
	public void ChangeUserPassword(string currentPassword, string newPassword)
	{
	}

	private void OnChangePasswordResponse(AstroLords.Services.Response response)
	{
		PopUpController.Instance.closePopup();
	}

	private void OnChangePasswordFail(AstroLords.Services.ServiceException exception)
	{
		PopUpController.Instance.showAlertWithServerErrorMessage(exception.ToString());
	}

	public void InspectOtherUser()
	{
		DiplomacyController.showEspionageByUserName(_model.personalData.name, PlayerType.USER, false, null);
	}

	public void GetOtherProfile(string interactingUserName)
	{
		_waiting.ShowWaiting();
		ProfileController2.GetOtherProfile(interactingUserName).AddResponder(new AstroLords.Services.Responder<GetOtherProfileCommandResponse>(OnGetOtherProfileResponse, onFault));
	}
	void OnGetOtherProfileResponse(GetOtherProfileCommandResponse response)
	{
		ProfileIsDownloading = false;

		_waiting.Hide();

		// ProfileIsDownloading and the waiting arrow are reset before this check, so an empty
		// reply still ends the loading state.
		if (_model == null || response == null || response.profileData == null)
		{
			return;
		}
		_model.profileData = response.profileData;
		_model.Lords = response.profileData._lords;
		// Relies on GetOtherPersonalData having set personalData before the request was sent.
		_model.GeneralPanelInfo = new GeneralPanelBuilderInfo(_model.Lords, _model.personalData.name);
	}

	public void GetOtherPersonalData(string userName)
	{
		// For another player only the name is known locally; no personal-data request is made.
		_model.personalData = new PersonalData();
		_model.personalData.name = userName;
	}

	public void SendUserGift(string name, string type, GiftCategory category, string text, int deuterium)
	{
		AppService.ProfileService.SendUserGift(name, type, category, text, deuterium).AddResponderWithCommand<SendUserGiftCommand>(OnSendUserGiftResponse, OnSendUserGiftFail);
	}

	void OnSendUserGiftResponse(SendUserGiftCommand response)
	{
		if (_model != null && _model.personalData != null)
		{
			// A successful gift reloads the whole profile, and the deuterium amount from the reply
			// is deducted locally.
			GetAllData(_model.personalData.name);
		}
		PopUpController.Instance.showLocalizedMessage("PROFILE_GIFT_SEND");


		PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, response.deuterium);
	}

	private void OnSendUserGiftFail(AstroLords.Services.ServiceException exception)
	{
		// The inner exception's message is used as a localization key.
		PopUpController.Instance.showAlertWithMessageKey(exception.InnerException.Message);
	}

	public void GetPersonalData()
	{
		ProfileController2.SendGetPersonalData().AddResponder(new AstroLords.Services.Responder<ProfileGetPersonalDataCommandResponse>(OnGetPersonalDataResponse, OnGetPersonalDataFail));
	}
	
	void OnGetPersonalDataFail(AstroLords.Services.ServiceException exception)
	{
		ProfileIsDownloading = false;
		OnProfileCloseClick();
	}

	public void OnGetPersonalDataResponse(ProfileGetPersonalDataCommandResponse response)
	{
		ProfileIsDownloading = false;
		if (assertDealloced) return;

		_model.personalData = response.personalData;
		// Keeps the local player name in sync with the name the server returns.
		if (PlayerModel.CurrPlayer.Name != _model.personalData.name)
		{
			PlayerModel.CurrPlayer.ChangeName(_model.personalData.name);
		}
	}

	void GetProfileData()
	{
		_waiting.ShowWaiting();
		ProfileController2.SendGetProfileData().AddResponder(new AstroLords.Services.Responder<ProfileGetProfileDataCommandResponse>(OnGetProfileDataResponse, onFault));
	}
	void OnGetProfileDataResponse(ProfileGetProfileDataCommandResponse response)
	{
		_waiting.Hide();

		if (assertDealloced) return;

		_model.profileData = response.profileData;
		// For the own profile, lords come from the local player model rather than from the reply.
		_model.Lords = PlayerModel.CurrPlayer.OwnLords;
		_model.GeneralPanelInfo = new GeneralPanelBuilderInfo(_model.Lords, _model.personalData.name);
	}

	private void OnAddToContactsFault(AstroLords.Services.ServiceException exception)
	{
		Debug.LogWarning(exception.InnerException.Message);
		if (exception.InnerException.Message.Equals(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium))
		{
			PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughDeuterium);
		}
		else
		{
			PopUpController.Instance.showAlertWithMessageKey(exception.InnerException.Message);
		}
	}

	public void onBuyPremiumAccountClick(PremiumPopUpData data)
	{
		Debug.LogError("ProfileController.onBuyPremiumAccountClick");
	}
	
	void OnBuyPremium(PremiumPopUpData data)
	{
		Debug.LogError("ProfileController.OnBuyPremium");
	}

	
	void OnGiftNotification(ProfileGift data)
	{
		// A received gift refetches the displayed profile so that its gift list updates.
		if (IsOwnProfile)
		{
			GetProfileData();
		}
		else
		{
			GetOtherProfile(_model.personalData.name);
		}
	}
	
	public void onFault(AstroLords.Services.ServiceException exception)
	{
		ProfileIsDownloading = false;
		_waiting.Hide();
		var error = exception.ToString();
		// A replay limit error offers the premium service instead of showing an alert.
		if (error == "BATTLE_REPEAT_LIMIT")
		{
			PremiumServicesView.ShowBuyServiceProposition(string.Empty, PremiumServicesConfig.IncreasingReplayLimit, OnReplayLimitIncreased);
		}
		else
		{
			PopUpController.Instance.showAlertWithServerErrorMessage(error);
		}
	}

	private void OnReplayLimitIncreased(bool confirmed)
	{
	}

	public void OnShopClick(object inventoryPopUpData)
	{
		AstroLords.Shop.ShopView2.Show();
	}

	public void OnProfileCloseClick()
	{
		PopUpController.Instance.closePopup();
	}

	public override void OnClose()
	{
		// View objects are destroyed before this object; OnDestroy then releases the model and
		// view and drops the gift subscription.
		foreach (var go in _view.getViewObjects)
		{
			Destroy(go);
		}

		Destroy(gameObject);
		base.OnClose();
	}
	private void OnDestroy()
	{
		_model.dealloc();
		_model = null;
		_view.Dealloc();
		_view = null;

		ProfileService.OnGiftReceived -= OnGiftNotification;
	}
}
