/*
 * List item bound to a DiplomacyRelationInfo that reports presses and selection through
 * AppFacade.UiSendMessageReceiver, using the method name stored in _functionName.
 */
using AstroLords.Domain.Diplomacy;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class RelationshipItemObserver : BaseRecursiveDataTypeObserverBehaviour<DiplomacyRelationInfo>
{
    [SerializeField] private GameObject _back;

    [SerializeField] private string _functionName;

    /// <summary>
    /// When new data has the same user name as the relationship selected in OortUIStrategy, sends
    /// _back, the same message a press sends.
    /// </summary>
    protected override void DataHasChanged(string key, DiplomacyRelationInfo data)
    {
        if (data == null)
        {
            return;
        }

        DiplomacyRelationInfo selectedInfo = AppGlobalVariables.getTypizedUIStrategy<AstroLords.UI.OortUIStrategy>().relationship;
        if (selectedInfo != null
            && data.userName == selectedInfo.userName)
        {
            AppFacade.UiSendMessageReceiver.SendMessage(_functionName, _back.gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }
    private void OnPress(bool isPressed)
    {
        // Acts only on release, and only while the component is enabled.
        if (enabled && !isPressed)
        {
            Send();
        }
    }

    private void Send()
    {
        if (string.IsNullOrEmpty(_functionName))
        {
            return;
        }

        // Sends the message twice, first with GetData and then with the _back object; nothing is
        // sent when _functionName is empty.
        AppFacade.UiSendMessageReceiver.SendMessage(_functionName, GetData, SendMessageOptions.DontRequireReceiver);
        AppFacade.UiSendMessageReceiver.SendMessage(_functionName, _back.gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
