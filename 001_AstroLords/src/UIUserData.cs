/*
 * Binds a battle lobby player to a list entry. Set rejects null with ArgumentNullException, keeps
 * the model in userData and shows its user name.
 */
using System;
using Arena;
using UnityEngine;


public class UIUserData : MonoBehaviour
{
    public BattleLobbyPlayerModel userData {get; private set; }

    [SerializeField]
    private UILabel _labelName;

    [SerializeField]
    private UILabel _labelLevel;


    public void Set(BattleLobbyPlayerModel userData)
    {
        if (userData == null)
        {
            throw new ArgumentNullException("userData");
        }

        this.userData = userData;

        _labelName.text = userData.UserName;
        _labelLevel.text = "0";

    }

}
