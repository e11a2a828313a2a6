/*
 * Activates a set of objects once the player is logged in. If already logged in, this happens on
 * enable; otherwise the component waits in a static list until OnLogin activates every waiting
 * instance and empties the list.
 */
using System.Collections.Generic;
using Assets.Scripts.Base.Logic;
using UnityEngine;

public class EnableOnLogin : MonoBehaviour
{
    private static readonly List<EnableOnLogin> _instances = new List<EnableOnLogin>();

    [SerializeField] private List<GameObject> _enabledObjects;

    private void OnEnable()
    {
        if (BaseModel.LoggedIn)
        {
            EnableObjects();
        }
        else
        {
            _instances.Add(this);
        }
    }

    private void OnDisable()
    {
        // Removing disabled instances keeps OnLogin from activating their objects.
        _instances.Remove(this);
    }

    public static void OnLogin()
    {
        foreach (var instance in _instances)
        {
            instance.EnableObjects();
        }
        _instances.Clear();
    }

    private void EnableObjects()
    {
        foreach (var e in _enabledObjects)
        {
            e.SetActive(true);
        }
    }
}
