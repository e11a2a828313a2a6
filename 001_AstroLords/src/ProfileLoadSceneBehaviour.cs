/*
 * Opens the profile named by a label or by a stored name when clicked. It ignores clicks that come
 * within 0.3 seconds of the last shown profile, and names that have an alien relation. An empty
 * name falls back to the current player.
 */
using System;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class ProfileLoadSceneBehaviour : MonoBehaviour
{
    [SerializeField]
    UILabel _nameLabel;
    
    private string _userName;
    private DateTime _lastClick;

    private void OnClick()
    {
        // ignore repeated click
        if (DateTime.Now.Ticks - _lastClick.Ticks < 0.3*TimeSpan.TicksPerSecond)
        {
            return;
        }
        
        // Non-empty label text replaces the stored name; otherwise the name from SetUserName or
        // the previous click is kept.
        _userName = (null != _nameLabel && !string.IsNullOrEmpty(_nameLabel.text)) ? _nameLabel.text : _userName;
        if (DiplomacyService.instance.isAlienRelation(_userName))
        {
            return;
        }

        if (string.IsNullOrEmpty(_userName))
        {
            _userName = PlayerModel.CurrPlayerName;
        }

        showProfileByUser(_userName);
        _lastClick = DateTime.Now;
    }

    public void showProfileByUser(string userName)
    {
        _userName = userName;
        ProfileController.Show(_userName);
    }
    
    public void SetUserName(string value)
    {
        _userName = value;
    }
}
