/*
 * A popup for one chat message. It opens where the message's view sits, and each action closes it
 * before acting on the message's author.
 */
using AstroLords.InternalMail;
using UnityEngine;

/// <summary>
/// What can be done with the author of a chat message: talk privately, write a letter, open the
/// profile or stop seeing the author's messages.
/// </summary>
public class ChatManageUI : MonoBehaviour
{
    [SerializeField]
    private UILabel _name;

    private ChatMessage _message;

    public static void Show(ChatMessage message, GameObject anchor)
    {
        // There is no popup for a message without an author or for the player's own messages.
        if (message == null || message.Autor == null || message.Autor.Name == AstroLords.Player.PlayerModel.CurrPlayerName)
        {
            return;
        }
        ChatManageUI view = PopUpController.Instance.showPopUp("Chat/ChatManage").GetComponent<ChatManageUI>();
        if (view == null)
        {
            return;
        }
        view._message = message;
        if (view._name != null)
        {
            view._name.text = message.Autor.Name;
        }
        if (anchor != null)
        {
            view.transform.position = anchor.transform.position;
        }
    }

    public void OnPrivateChatPressed()
    {
        PopUpController.Instance.closePopup();
        ChatController.CreatePrivateChat(_message.Autor.Name);
    }

    public void OnWriteLetterPressed()
    {
        PopUpController.Instance.closePopup();
        MailPopupView.ShowMessageTo(_message.Autor.Name);
    }

    public void OnProfilePressed()
    {
        PopUpController.Instance.closePopup();
        ProfileController.Show(_message.Autor.Name);
    }

    public void OnIgnorePressed()
    {
        PopUpController.Instance.closePopup();
        // After the author is blacklisted, the selected channel notifies its observers.
        // ChatChannelView redraws from this and runs its message filter again.
        _message.Autor.SetUserInBlackList();
        ChatModel.SelectedChatChanel.NotifyObservers();
    }

    public void OnClosePressed()
    {
        PopUpController.Instance.closePopup();
    }
}
