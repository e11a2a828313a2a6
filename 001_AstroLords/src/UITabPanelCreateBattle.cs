/*
 * Raises onButtonCreate when the create button is clicked. If the network client is not connected
 * at Start, the handler is never attached and clicks do nothing.
 */
using System;
using Assets.Scripts.Client;
using UnityEngine;

public class UITabPanelCreateBattle : MonoBehaviour
{
    [SerializeField]
    private UIEventListener _buttonCreate;


    public event Action onButtonCreate;


    void Start ()
	{
        if (!NetworkClient.Instance.IsConnected)
        {
            return;
        }

        _buttonCreate.onClick += OnButtonCreate;
	}


    private void OnButtonCreate(GameObject go)
    {
        onButtonCreate.Invoke();
    }

}
