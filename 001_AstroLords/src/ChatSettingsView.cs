/*
 * Popup view for the chat mute toggles and the set of chat languages shown besides the client's
 * own. Each toggle click asks ChatController to flip the current ChatModel flag, and the view
 * redraws its indicators whenever SettingsController reports a change while the popup is enabled.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Scripts.AstroLords.Config;

public class ChatSettingsView : MonoBehaviour
{
    [SerializeField]
    private GameObject _notMuteChanel;
    [SerializeField]
    private GameObject _notMuteJoinMessages;
    [SerializeField]
    private GameObject _notMuteSystemMessages;
    [SerializeField]
    private GameObject _notMuteOtherLanguages;
    [SerializeField]
    private UITable _shownLangsTable;
    [SerializeField]
    private UISprite _shownLangsPrefab;
    [SerializeField]
    private GameObject _shownLangsParent;

    private List<UISprite> _shownLangs;

    public static void Show()
    {
        // Opens the popup from the "Chat/ChatSettings" resource path; the fetched component is not
        // used further.
        PopUpController.Instance.showPopUp("Chat/ChatSettings").GetComponent<ChatSettingsView>();
    }

    private void OnEnable()
    {
        // Draws the current state before subscribing, so the indicators are right even if no
        // setting changes while the popup is open.
        UpdateSettings(SettingsController.SettingsEnum.None);
        SettingsController.OnSettingChanged += UpdateSettings;
        InitShownLangs();
    }

    private void OnDisable()
    {
        SettingsController.OnSettingChanged -= UpdateSettings;
    }

    public void OnMuteToggleClick()
    {
        ChatController.SetChatMessagesMuted(!ChatModel.IsChatMuted);
    }

    public void OnMuteJoinMessagesToggleClick()
    {
        ChatController.SetJoinMessagesMuted(!ChatModel.IsJoinMessagesMuted);
    }

    public void OnMuteSystemMessagesToggleClick() {
        ChatController.SetSystemMessagesMuted(!ChatModel.IsSystemMessagesMuted);
    }

    public void OnMuteOtherLanguagesToggleClick()
    {
        ChatController.SetOtherLangsMuted(!ChatModel.IsOtherLangsMessagesMuted);
    }

    /// <summary>
    /// Ignores which setting changed and redraws all four indicators; the channel indicator reads
    /// ChatModel, the others read the stored settings.
    /// </summary>
    private void UpdateSettings(SettingsController.SettingsEnum setting) {
        _notMuteChanel.SetActive(!ChatModel.IsChatMuted);
        _notMuteJoinMessages.SetActive(!SettingsController.GetSetting(SettingsController.SettingsEnum.ChatJoinMessagesMuted));
        _notMuteSystemMessages.SetActive(!SettingsController.GetSetting(SettingsController.SettingsEnum.ChatSystemMessagesMuted));
        _notMuteOtherLanguages.SetActive(!SettingsController.GetSetting(SettingsController.SettingsEnum.ChatOtherLangsMuted));
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }

    /// <summary>
    /// Fills the language icons once per instance, as the _shownLangs guard shows. The client
    /// language is left out, so with shown languages en, ru and de and client language ru, two
    /// icons are made, and the section is hidden when none remain.
    /// </summary>
    private void InitShownLangs()
    {
        if (_shownLangsPrefab == null)
            return;
        if (_shownLangs != null)
            return;

        // The prefab is only a template, so it is hidden.
        _shownLangsPrefab.gameObject.SetActive(false);
        _shownLangs = new List<UISprite>();
        int shownCount = 0;
        foreach (string lang in ConfigGeneralVisualization.Instance.ChatShownLanguages)
        {
            if (lang != AppGlobalVariables.ClientLanguage)
                shownCount++;
        }
        AppUtils.AdjustViewsCount(_shownLangs, _shownLangsTable.gameObject, _shownLangsPrefab, shownCount, false, 0);
        int i = 0;
        foreach (string lang in ConfigGeneralVisualization.Instance.ChatShownLanguages)
        {
            if (lang != AppGlobalVariables.ClientLanguage)
            {
                _shownLangs[i].spriteName = AtlasManager.LanguageSprite(lang);
                i++;
            }
        }
        _shownLangsTable.repositionNow = true;
        _shownLangsParent.SetActive(i > 0);
    }
}
