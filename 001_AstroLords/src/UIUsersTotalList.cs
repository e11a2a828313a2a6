/*
 * Shows a team's total frags. The total is summed each frame over the ships in the battle's
 * ShipsDeadAndAlive collection that belong to _team, and the panel is tinted with the team color.
 */
using Assets.Scripts.AstroLords.Config;
using Battle;
using UnityEngine;

public class UIUsersTotalList : MonoBehaviour
{
    [SerializeField] UILabel _totalFragsCount;
    [SerializeField] UISprite _panel;
    public AppGlobalConstants.UserTeam _team;


    void Awake ()
    {
        _totalFragsCount.text = "0";
    }

    void Start()
    {
        if (_panel != null)
        {
            _panel.color = AppGlobalConstants.GetTeamColor(_team);
        }
    }

    void Update()
    {
        int totalFragsCount = 0;
        // Without a battle the label keeps its last value, which starts as "0" from Awake.
        if (BattleInstance.Instance == null) return;

        foreach (ShipBase ship in BattleInstance.Instance.shipManager.ShipsDeadAndAlive)
        {
            if (ship.UserTeam == _team)
            {
                totalFragsCount += ship.FragsCount;
            }
        }
        _totalFragsCount.text = totalFragsCount.ToString();
    }
}
