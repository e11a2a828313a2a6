using System.Collections.Generic;
using AstroLords.Observers;
using UnityEngine;

/// <summary>
/// The chat window: a tab for each open channel, the messages of the selected one and the input
/// line that sends to it.
/// </summary>
public class ChatView : MonoBehaviour, IObserver
{
    [SerializeField]
    private UIInput _input;
    [SerializeField]
    private ChatChannelView _messagesView;
    [SerializeField]
    private ChatChannelView _channelTabPrefab;
    [SerializeField]
    private UITable _channelTabsTable;

    private readonly List<ChatChannelView> _channelTabs = new List<ChatChannelView>();

    public static ChatView Instance { get; private set; }

    public static void Show()
    {
        if (Instance != null)
        {
            Instance.gameObject.SetActive(true);
            return;
        }
        PopUpController.Instance.showPopUp("Chat/Chat");
    }

    /// <summary>
    /// Whether the input line has the keyboard focus.
    /// </summary>
    public bool InputActivated
    {
        get { return _input != null && _input.selected; }
        set
        {
            if (_input != null)
            {
                _input.selected = value;
            }
        }
    }

    private void OnEnable()
    {
        Instance = this;
        if (_channelTabPrefab != null)
        {
            _channelTabPrefab.gameObject.SetActive(false);
        }
        ChatModel.ChannelObservable.AddObserver(this);
        ChatModel.OnChatChanelSelected += OnChannelSelected;
        UpdateView();
    }

    private void OnDisable()
    {
        ChatModel.ChannelObservable.RemoveObserver(this);
        ChatModel.OnChatChanelSelected -= OnChannelSelected;
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void UpdateData(IObservable data)
    {
        UpdateView();
    }

    private void OnChannelSelected(ChatChanel channel)
    {
        UpdateView();
    }

    private void UpdateView()
    {
        if (ChatModel.AllChanelList == null)
        {
            return;
        }
        if (_channelTabsTable != null && _channelTabPrefab != null)
        {
            int count = ChatModel.AllChanelList.Count;
            AppUtils.AdjustViewsCount(_channelTabs, _channelTabsTable.gameObject, _channelTabPrefab, count, true);
            for (int i = 0; i < count; i++)
            {
                _channelTabs[i].Show(ChatModel.AllChanelList[i], count);
            }
            MonoBehaviourInstance.RepositionAfterSmallDelay(_channelTabsTable);
        }
        if (_messagesView != null)
        {
            _messagesView.Show(ChatModel.SelectedChatChanel);
        }
    }

    /// <summary>
    /// Sends the input line to the selected channel and clears it; an empty line is not sent.
    /// </summary>
    public void OnSendPressed()
    {
        if (_input == null || string.IsNullOrEmpty(_input.text) || _input.text.Trim().Length == 0)
        {
            return;
        }
        ChatController.SendMessage(_input.text);
        _input.text = string.Empty;
    }

    public void OnSettingsPressed()
    {
        ChatSettingsView.Show();
    }
}
