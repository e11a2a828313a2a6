/*
 * Top bar of the hangar. It shows the shown player's credits, deuterium and tritium, offers wiki,
 * settings, buy and sell buttons, and displays the current player's avatar. It observes the
 * current player's resources, and each notification rewrites all three labels. The buy button
 * chooses by platform between an in-app pop-up, a payments frame and an external payment URL; the
 * URL path may first ask the server for the account's linked logins. The avatar is requested two
 * seconds after Start and again whenever the own avatar changes, and each download replaces the
 * texture's material.
 */
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.GUI.Popups.DeuteriumExchangeGUIScripts;
using Astrolords.Datatypes;
using Hashtable = System.Collections.Hashtable;
using System.Collections.Generic;
using AstroLords.AccountSettings;
using UnityEngine;

public class CurrenciesView : MonoBehaviour, IObserver
{
    [SerializeField]
    private UILabel _credits;

    [SerializeField]
    private UILabel _deuterium;

    [SerializeField]
    private UILabel _tritium;

    [SerializeField]
    private UIEventListener _wikiButton;

	[SerializeField]
	private GameObject _wikiParent;

    [SerializeField]
    private UIEventListener _settingsButton;

    private PlayerModel _observedPlayer;
    
    [SerializeField]
    private UITexture _avatarTexture;
    private Material _createdMaterial;

    #region Overrides

    /// <summary>
    /// Ignores the notification payload and rereads all three counts, so Start can call it with
    /// null to fill the labels.
    /// </summary>
    public void UpdateData(IObservable data)
	{
        _credits.text = BaseView2.ShownPlayer.EntitiesCount(EntityType.Credits).ToResourceString();
        _deuterium.text = BaseView2.ShownPlayer.EntitiesCount(EntityType.Deuterium).ToResourceString();
        _tritium.text = BaseView2.ShownPlayer.EntitiesCount(EntityType.Tritium).ToResourceString();
	}

	private void Awake()
	{
        _observedPlayer = PlayerModel.CurrPlayer;
        _observedPlayer.AddResourceObserver(this);
		AppGlobalVariables.getUIStrategy.handleHangarControlPanel(gameObject);

		// The wiki block is hidden when no wiki URL is configured.
		if(_wikiParent != null)
		{
			_wikiParent.SetActive(!string.IsNullOrEmpty(ConfigMaster.WikiURL));
		}
	}

    private void Start()
    {
        UpdateData(null);
        _settingsButton.onClick += ControlPanel.ShowSettings;
        _wikiButton.onClick += ControlPanel.OnWikiClicked;
        // Delayed first avatar request; later changes arrive through the subscription made in
        // RegisterAvatarUpdate.
        Invoke("SetAvatar", 2f);
        RegisterAvatarUpdate();
    }

	private void OnDestroy()
	{
        _observedPlayer.RemoveResourceObserver(this);
        _observedPlayer = null;
		_settingsButton.onClick -= ControlPanel.ShowSettings;
		_wikiButton.onClick -= ControlPanel.OnWikiClicked;
		// Unsubscribes under the same null check that RegisterAvatarUpdate uses when subscribing.
		if(_avatarTexture != null)
		{
			PlayerShortInfoManager.OnOwnAvatarChanged -= SetAvatar;
		}
	}

	#endregion

    public void OnBuyDeuteriumButtonClicked(GameObject go)
	{
		// Mobile builds open the in-app purchase pop-up, web players open the payments frame, and
		// all other platforms go through OpenURL.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			PopUpController.Instance.showPopUp("DeuteriumExchangeGUI/IAPPopup");
		}
		else  if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			FrameController.Instance.OpenPaymentsFrame();
		}
		else
		{
			OpenURL();	
		}
	}
	
	private static void OpenURL ()
	{
		// In this mode the payment URL depends on which logins the account has, so the choice
		// waits for the server reply. Otherwise a Steam build formats the Steam payment URL with
		// its auth token and opens it in Steam, and any other build opens the plain payment URL.
		if(AppGlobalVariables.ForEvvitra)
		{
			AccountSettingsController.SendGetLoginRequestForSteam(OnAuthTypesReceivedForSteam);
		}
		else
		{
			string url = string.Empty;
			if(AppGlobalVariables.ForSteam)
			{
				string urlPattern = ConfigMaster.PaymentSteamURL;
				url = string.Format(urlPattern, AppGlobalVariables.AuthTokenSteam);
				SteamController.Instance.OpenUrl (url);
				return;
			}
			url = ConfigMaster.PaymentURL;
			URLTools.OpenURL (url);
		}
	}

	/// <summary>
	/// Looks up the login for the current auth type, which the response must contain, since
	/// indexing a Dictionary with a missing key throws. A login containing "stm_" gets the Steam
	/// payment URL, formatted with the client language and token; any other login gets the plain
	/// payment URL.
	/// </summary>
	private static void OnAuthTypesReceivedForSteam(CommandData responseData, CommandData requestData)
	{
		var auth_types = ParceAuthTypeReceive(responseData);
		var steamLogin = auth_types[global::Assets.Scripts.AstroLords.Config.AppGlobalVariables.authType];
		Debug.Log(steamLogin);
		if(steamLogin.Contains("stm_"))
		{
			string urlPattern = ConfigMaster.PaymentSteamURL;
			string url = string.Format(urlPattern, AppGlobalVariables.ClientLanguage.ToLower(), AppGlobalVariables.AuthTokenEvvitra );
			URLTools.OpenURL(url);
		}
		else
		{
			URLTools.OpenURL (ConfigMaster.PaymentURL);
		}
	}

    /// <summary>
    /// Builds a map from AuthType to login, adding only the keys present in the response. For
    /// example, a response with "login" and "GOOGLE" gives LOGIN and GOOGLE entries. Some key names
    /// differ from the enum: "IFA" maps to DEVICE and "APPLE" to APPLE_GAMECENTER.
    /// </summary>
    private static Dictionary<AuthType, string> ParceAuthTypeReceive(CommandData responseData)
    {
        Dictionary<AuthType, string> pairs = new Dictionary<AuthType, string>();
        if (responseData.ContainsKey("login"))
        {
            pairs.Add(AuthType.LOGIN, responseData.GetString("login"));
        }

        if (responseData.ContainsKey("FACEBOOK"))
        {
            pairs.Add(AuthType.FACEBOOK, responseData.GetString("FACEBOOK"));
        }

        if (responseData.ContainsKey("GOOGLE"))
        {
            pairs.Add(AuthType.GOOGLE, responseData.GetString("GOOGLE"));
        }

        if (responseData.ContainsKey("APPLE"))
        {
            pairs.Add(AuthType.APPLE_GAMECENTER, responseData.GetString("APPLE"));
        }

        if (responseData.ContainsKey("VK"))
        {
            pairs.Add(AuthType.VK, responseData.GetString("VK"));
        }

        if (responseData.ContainsKey("TWITTER"))
        {
            pairs.Add(AuthType.TWITTER, responseData.GetString("TWITTER"));
        }

        if (responseData.ContainsKey("IFA"))
        {
            pairs.Add(AuthType.DEVICE, responseData.GetString("IFA"));
        }

        if (responseData.ContainsKey("EVVITRA"))
        {
            pairs.Add(AuthType.LAUNCHER, responseData.GetString("EVVITRA"));
        }

        if (responseData.ContainsKey("IPLAYER"))
        {
            pairs.Add(AuthType.IPLAYER, responseData.GetString("IPLAYER"));
        }

        if (responseData.ContainsKey("GAME_XP"))
        {
            pairs.Add(AuthType.GAMEXP, responseData.GetString("GAME_XP"));
        }

        return pairs;
    }

    public void OnSellTritiumButtonClicked(GameObject go)
	{
        PaymentMethodSelection.Show();
	}

	private void RegisterAvatarUpdate ()
	{
		if(_avatarTexture != null)
		{
			PlayerShortInfoManager.OnOwnAvatarChanged += SetAvatar;
		}
	}
	
	private void SetAvatar()
	{
        AstroLords.Services.BaseService<AvatarDownloadService>.instance.GetAvatarTextureByName(PlayerModel.CurrPlayer.Name, OnAvatarDownloaded);
	}
	
	/// <summary>
	/// Matches the OnOwnAvatarChanged signature; its arguments are ignored and the current player's
	/// avatar is fetched again by name.
	/// </summary>
	private void SetAvatar(Texture t, string _name)
	{
        AstroLords.Services.BaseService<AvatarDownloadService>.instance.GetAvatarTextureByName(PlayerModel.CurrPlayer.Name, OnAvatarDownloaded);
	}
	
	private void OnAvatarDownloaded(Texture texture, string avatarOwnerName)
	{
		// With no texture widget assigned, the downloaded texture is dropped.
		if(_avatarTexture == null)
		{
			return;
		}

		// The previous material is destroyed first, so repeated downloads do not pile up
		// materials.
		if (_createdMaterial != null)
		{
			Destroy(_createdMaterial);
		}
		_createdMaterial = new Material(_avatarTexture.shader);
		_avatarTexture.material = _createdMaterial;
		_avatarTexture.mainTexture = texture;
		// Marks the widget changed and updates it so the new texture is drawn at once.
		_avatarTexture.MarkAsChanged();
		_avatarTexture.Update();
	}
}
