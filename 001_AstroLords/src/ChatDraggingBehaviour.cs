using UnityEngine;

/// <summary>
/// The chat panel on the screen: opened and closed from its button, moved where the current
/// screen wants it and back to where it was placed.
/// </summary>
public class ChatDraggingBehaviour : MonoBehaviour
{
    [SerializeField]
    private GameObject _chatParent;

    private Vector3 _defaultPosition;

    public static ChatDraggingBehaviour Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        _defaultPosition = transform.position;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static void OpenChat()
    {
        if (Instance != null)
        {
            Instance.SetOpened(true);
        }
        else
        {
            ChatView.Show();
        }
        if (ChatView.Instance != null)
        {
            ChatView.Instance.InputActivated = true;
        }
    }

    /// <summary>
    /// Moves the chat to the world position, or back to its own place when toDefault is set.
    /// </summary>
    public static void SetChatPosition(Vector3 position, bool toDefault)
    {
        if (Instance == null)
        {
            return;
        }
        Instance.transform.position = toDefault ? Instance._defaultPosition : position;
    }

    /// <summary>
    /// Enter sends the typed line, or opens the chat and focuses its input when nothing is typed.
    /// </summary>
    public void OnEnterPressed()
    {
        ChatView view = ChatView.Instance;
        if (view != null && view.InputActivated)
        {
            view.OnSendPressed();
            return;
        }
        OpenChat();
    }

    public void OnToggleChatPressed()
    {
        SetOpened(_chatParent != null && !_chatParent.activeSelf);
    }

    private void SetOpened(bool opened)
    {
        if (_chatParent != null)
        {
            _chatParent.SetActive(opened);
        }
    }
}
