/*
 * A chat channel's tab and its message list. The view observes its channel and the chat settings,
 * and any notification from them reruns UpdateView. UpdateView sets the tab's look, keeps the
 * messages that ChatController lets through and cuts them into pages of _maxMessages.
 * UpdateCurrPageView fills the table with the current page, and ScrollToEnd then moves the panel
 * to the bottom of the table. Observers are removed on disable and added again on enable.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
using Astrolords.Datatypes;
using Arena;
using System;
using System.Linq;
using AstroLords.Observers;
using AstroLords.Player;

public class ChatChannelView : MonoBehaviour, IObserver
{

    private ChatChanel _channel;
    private int _channelsCount;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private GameObject _selected;
    [SerializeField]
    private GameObject _notSelected;
    [SerializeField]
    private GameObject _closeButtonParent;

    [SerializeField]
    private GameObject _newMessagesParent;
    [SerializeField]
    private UILabel _newMessagesCount;

	[SerializeField]
	private UITable _messagesTable;
    [SerializeField]
    private ChatMessageView _messagePrefab;

    [SerializeField]
    private UIStretch _stretch;
    [SerializeField]
    private float _maxStretch;
    [SerializeField]
    private float _minStretch;

    [SerializeField]
	private bool _reverseOrder;
	[SerializeField]
	private UIDraggablePanel _draggablePanel;

    private int _currPage;
	[SerializeField]
	private GameObject _earlierMessagesParent;
	[SerializeField]
	private GameObject _laterMessagesParent;
	[SerializeField]
	private int _maxMessages = 20;

    /// <summary>
    /// _filteredAllPagesMessages holds every message that passes the filter, ordered so that index
    /// 0 begins page 0; _shownMessages holds the current page in display order, and
    /// _shownMessageViews are the views reused for it.
    /// </summary>
    private List<ChatMessageView> _shownMessageViews = new List<ChatMessageView>();
    private List<ChatMessage> _filteredAllPagesMessages = new List<ChatMessage>();
    private List<ChatMessage> _shownMessages = new List<ChatMessage>();

    public void Show(ChatChanel channel)
    {
        // With a count of one, the tab gets the full _maxStretch and no close button.
        Show(channel, 1);
    }

    public void Show(ChatChanel channel, int channelsCount)
    {
        // The old channel must drop this view first, or it would keep redrawing it; a new channel
        // always opens on page 0.
        if (_channel != null) {
            _channel.RemoveObserver(this);
        }
        _channel = channel;
        _channelsCount = channelsCount;
        if (_channel != null) {
            _channel.AddObserver(this);
        }
        _currPage = 0;
        UpdateView();
    }

    private void OnDisable() {
        ChatModel.SettingsObservable.RemoveObserver(this);
        if(_channel != null) {
            _channel.RemoveObserver(this);
        }
    }
    private void OnEnable() {
        ChatModel.SettingsObservable.AddObserver(this);
        // The prefab stays under the table as a template and is kept hidden, so it never shows as
        // a message of its own.
        if(_messagePrefab != null) {
            _messagePrefab.gameObject.SetActive(false);
        }
        if (_channel != null) {
            _channel.AddObserver(this);
        }
        UpdateView();
    }

    public void OnClick()
    {
        ChatModel.SelectedChatChanel = _channel;
    }

    public void OnCloseClick()
    {
        ChatModel.RemoveFromAllChanelList(_channel);
        ChatModel.SelectedChatChanel = ChatModel.BroadcastChannel;
    }

    public void UpdateData(IObservable data) {
        UpdateView();
    }

    private void UpdateView() {
        if (_channel == null)
            return;

        if (_stretch != null) {
            // A float division by the channel count. For example, _maxStretch 0.6 over 3 channels
            // gives 0.2, which is then raised to _minStretch if that is larger.
            float stretch = Mathf.Clamp(_maxStretch / _channelsCount, _minStretch, _maxStretch);
            _stretch.relativeSize = new Vector2(stretch, 1f);
        }

        if (_name != null) {
            _name.text = _channel.ChatNameInUI;
        }
        if(_selected != null) {
            _selected.SetActive(_channel == ChatModel.SelectedChatChanel);
        }
        if(_notSelected != null) {
            _notSelected.SetActive(_channel != ChatModel.SelectedChatChanel);
        }
        if(_closeButtonParent != null) {
            // The broadcast channel can't be closed, and neither can a lone tab.
            _closeButtonParent.SetActive(_channel != ChatModel.BroadcastChannel && _channelsCount > 1);
        }
        if (_newMessagesParent != null) {
            _newMessagesParent.SetActive(_channel.NumUnreadMessage > 0);
            _newMessagesCount.text = _channel.NumUnreadMessage.ToString();
        }
        if (_messagesTable != null && _messagePrefab != null) {
            _channel.OnActivated();

            _filteredAllPagesMessages.Clear();
            foreach (ChatMessage message in _channel.MessagesList) {
                if (!ChatController.MessageShouldBeShown(message))
                    continue;

                _filteredAllPagesMessages.Add(message);
            }
            // With _reverseOrder off, the list is reversed once, so page 0 starts at the end of
            // the channel's list. With it on, the two reversals cancel, and page 0 starts at the
            // beginning.
            if (_reverseOrder)
                _filteredAllPagesMessages.Reverse();
            _filteredAllPagesMessages.Reverse();

            UpdateCurrPageView();
            ScrollToEnd();
        }
    }

    private int GetPagesCount()
    {
        // For example, 45 messages at 20 per page give ceil(2.25) = 3 pages, numbered 0 to 2.
        return Mathf.CeilToInt((float)_filteredAllPagesMessages.Count / (float)_maxMessages);
    }

    public void ShowEarlierPressed()
    {
        int pagesCount = GetPagesCount();
        // Higher page numbers lie further from the start of the filtered list, so "earlier" stops
        // at the last page.
        if (_currPage < pagesCount - 1)
        {
            _currPage++;
            UpdateCurrPageView();
            ScrollToEnd();
        }
    }

    public void ShowLaterPressed()
    {
        if (_currPage > 0)
        {
            _currPage--;
            UpdateCurrPageView();
            ScrollToStart();
        }
    }

    private void UpdateCurrPageView()
    {
        _shownMessages.Clear();
        // For example, page 2 of 45 messages at 20 per page takes indices 40 to 44; the Min keeps
        // a short last page within the list.
        int lastMessageToShowIndex = Mathf.Min(_filteredAllPagesMessages.Count, (_currPage + 1) * _maxMessages);
        for (int i = _currPage * _maxMessages; i < lastMessageToShowIndex; ++i)
        {
            _shownMessages.Add(_filteredAllPagesMessages[i]);
        }
        // This reverses the page back into the order of the channel's list for display.
        _shownMessages.Reverse();
        AppUtils.AdjustViewsCount(_shownMessageViews, _messagesTable.gameObject, _messagePrefab, _shownMessages.Count, true, 0);
        for (int i = 0; i < _shownMessages.Count; ++i)
        {
            _shownMessageViews[i].Show(_shownMessages[i]);
        }
        MonoBehaviourInstance.RepositionAfterSmallDelay(_messagesTable);
        if (_earlierMessagesParent != null)
        {
            // The arrows show only where there is a page to move to.
            _earlierMessagesParent.SetActive(_currPage < GetPagesCount() - 1);
        }
        if (_laterMessagesParent != null)
        {
            _laterMessagesParent.SetActive(_currPage > 0);
        }
    }

    private void ScrollToStart()
    {
        if (_draggablePanel != null)
        {
            _draggablePanel.ResetPosition();
        }
    }

    private void ScrollToEnd()
    {
        MonoBehaviourInstance.ExecuteAfterDelay(0.1f, () =>
        {
            if (_draggablePanel == null)
                return;
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(_messagesTable.transform);
            Vector4 clipRange = _draggablePanel.panel.clipRange;
            // yMax is how far the table's height, plus a 10-unit margin, runs past the clip height
            // w, and it is never below zero. For example, a table 500 high in a 300 clip gives
            // yMax 210, and a panel at y 50 is moved by 160.
            float yMax = Mathf.Max(0f, bounds.size.y + 10f - clipRange.w);
            float yOffset = yMax - _draggablePanel.transform.localPosition.y;
            _draggablePanel.MoveRelative(new Vector3(0.0f, yOffset, 0.0f));
        });
    }
}

public class ChatMessageView : MonoBehaviour
{

    private const string TimestampColor = "[778899]";

    [SerializeField]
    private UILabel _name;
    [SerializeField]
    private UILabel _text;

    private UIButtonColor _buttonColor;

    private ChatMessage _message;

    public void Show(ChatMessage message)
    {
        _message = message;

        // The name is reset to white, and the button's default colour takes that white, so its
        // hover tint returns to white.
        _name.color = Color.white;

        Color color;
        // Every role other than GAMER gets the admin colour.
        if (message.Autor.AutorsRole == ClientRoleType.GAMER)
			color = AppGlobalConstants.PlayerColorInChat;
        else
			color = AppGlobalConstants.AdminColorInChat;

		if (_buttonColor == null) {
			_buttonColor = _name.GetComponent<UIButtonColor>();
		}
		if (_buttonColor != null) {
			_buttonColor.defaultColor = _name.color;
		}

        string system = "[" + AppGlobalVariables.DateByTimestamp(message.InTime).ToString("HH:mm") + "] ";

		// NGUI markup: the time is drawn in the timestamp colour, "[-]" ends that colour, and the
		// author's name and colon follow in the role colour.
		_name.text = string.Concat(
			TimestampColor, system, "[-]", "[", AppUtils.ColorToHex(color), "]", message.Autor.Name, ":  ", "[-]");
		_text.text = message.TextMessage;
    }

	public void OnClick()
	{
		ChatManageUI.Show (_message, gameObject);
	}
}
