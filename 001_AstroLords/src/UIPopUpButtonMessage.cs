/*
 * Runs a popup action when an NGUI event matches the chosen trigger: opening a popup named after
 * the tween target, closing the top popup, or closing all popups. When the action closes popups
 * and the same object also carries a UIButtonMessage or DataButtonObserverBehaviour, OnEnable
 * forces the trigger to OnPress. The first send after each enable then also sends a "Send" message
 * on this GameObject before closing. Update deactivates the tween target once a reverse tween on a
 * closing popup has finished.
 */
using UnityEngine;

public class UIPopUpButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }
    [SerializeField] private UITweener _tweenTarget;
    public Trigger trigger = Trigger.OnClick;

    [SerializeField] private PopUpMessage _messageType;

    private bool mStarted = false;
    private bool mHighlighted = false;
    /// <summary>
    /// Set again in every OnEnable and cleared after the first send, so "Send" goes out at most
    /// once per enable.
    /// </summary>
    private bool mIsNeedInokeSend;


    void Start()
    {
        mStarted = true;
    }

    void OnEnable()
    {
        mIsNeedInokeSend = (_messageType == PopUpMessage.ClosePopUp || _messageType == PopUpMessage.CloseAll) &&
                           (null != GetComponent<UIButtonMessage>() || null != GetComponent<DataButtonObserverBehaviour>());
        // Overrides the trigger set in the inspector whenever the extra Send is needed.
        trigger = mIsNeedInokeSend ? Trigger.OnPress: trigger;

        // After a re-enable this checks the hover state again, but only if the object had started
        // and was highlighted before.
        if (mStarted && mHighlighted)
        {
            OnHover(UICamera.IsHighlighted(gameObject));
        }
    }

    void OnHover(bool isOver)
    {
        if (enabled)
        {
            if (
                (isOver && (trigger == Trigger.OnMouseOver)) || (!isOver && (trigger == Trigger.OnMouseOut))
                )
                {
                    SendToPopUp();

                }
                mHighlighted = isOver;
            }
    }

        void OnPress(bool isPressed)
    {
        if (enabled)
        {
            if (
                    (isPressed && (trigger == Trigger.OnPress)) || (!isPressed && (trigger == Trigger.OnRelease))
                )
                {
                SendToPopUp();
            }
        }
    }
    
    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            SendToPopUp();
        }
    }

    void OnDoubleClick ()
	{
		if (enabled && trigger == Trigger.OnDoubleClick)
		{
            SendToPopUp();
        }
	}

    private void SendToPopUp()
    {
        
                if (mIsNeedInokeSend)
                {
                    mIsNeedInokeSend = false;
                    SendMessage("Send");
                }

                switch (_messageType)
                {
                    case PopUpMessage.OpenPopUp:
                        // The popup to open is found by the name of the tween target's GameObject.
                        PopUpController.Instance.showPopUp(_tweenTarget.gameObject.name);
                        break;
                    case PopUpMessage.ClosePopUp:
                        PopUpController.Instance.closePopup();
                        break;
                    case PopUpMessage.CloseAll:
                        PopUpController.Instance.closeAllPopups();
                        break;
                }

    }

    void Update()
    {
        if (null == _tweenTarget)
        {
            return;
        }
        // A disabled tweener running in reverse means the closing animation has finished. The
        // still-active target is then switched off.
        if (_tweenTarget.direction == AnimationOrTween.Direction.Reverse 
            && _messageType == PopUpMessage.ClosePopUp 
            && _tweenTarget.gameObject.activeSelf
            && !_tweenTarget.enabled)
        {
            NGUITools.SetActive(_tweenTarget.gameObject, false);
        }
    }
}
