/*
 * Holds a user's identity, either a bare name or fields read from a login response. The
 * CommandData constructor takes clientID whenever it is present, but reads name, ship id and role
 * only when success is true; otherwise it logs an error and shows an alert keyed by the response's
 * error string.
 */
using System;
using Astrolords.Datatypes;
using UnityEngine;

public class User
{
    private string _clientId;
    private int _shipId;
    private string _name;
    private bool _isAdmin;
    /// <summary>
    /// Readonly, so only constructors set it; only the CommandData constructor assigns it.
    /// </summary>
    public readonly ClientRoleType clientRole;

    public string Email = string.Empty;
    private User() { }

    public User(string name)
        : this()
    {
        _name = name;
    }

    public User(CommandData data)
        : this()
    {
        if (data.ContainsKey("clientID"))
        {
            _clientId = data.GetString("clientID");
        }

        var success = data.GetBool("success");

        if (success)
        {
            if (data.ContainsKey("name"))
            {
                _name = data.GetString("name");
            }

            if (data.ContainsKey("shipId"))
            {
                _shipId = data.GetInt("shipId");
            }

            if (data.ContainsKey("clientRole"))
            {
                clientRole = (ClientRoleType) data.GetInt("clientRole");
            }
            else
            {
                // A missing role defaults to GAMER; on failure the role keeps the enum's default
                // value.
                clientRole = ClientRoleType.GAMER;
            }
        }
        else
        {
            Debug.LogError("Success - FALSE when user try to login");
            PopUpController.Instance.showAlertWithMessageKey(data.GetString("error"));
        }
    }

    public string ClientId
    {
        get { return _clientId; }
        set { _clientId = value; }
    }

    public int ShipId
    {
        get { return _shipId; }
    }

    public string Name
    {
        get { return _name; }
    }

    public bool IsAdmin
    {
        get { return _isAdmin; }
        set { _isAdmin = value; }
    }

    public event Action OnNameChanged;

    public override string ToString()
    {
        // Doubled braces print literal braces, e.g. "[User]{id=42; name=Bob; role=GAMER}".
        return string.Format("[{0}]{{id={1}; name={2}; role={3}}}", GetType(), ClientId, Name, clientRole);
    }
}
