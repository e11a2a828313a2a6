/*
 * Passes mission result pop-up data to child listeners and makes each side's button clickable only
 * when that side is a user player, by enabling or disabling its collider.
 */
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain.Missions;
using AstroLords.UI.Missions;
using UnityEngine;

public class MissionDetailPopUpObserver : BaseRecursiveDataTypeObserverBehaviour<MissionResultPopUpInfo>
{

    [SerializeField]
    private BoxCollider _deffenderButton;
    [SerializeField]
    private BoxCollider _attackerButton;

    protected override void DataHasChanged(string key, MissionResultPopUpInfo data)
    {
        base.DataHasChanged(key, data);
        SetValueToListener(data, gameObject);

        _deffenderButton.enabled = data.defender.playerType == PlayerType.USER;
        _attackerButton.enabled = data.attacker.playerType == PlayerType.USER;
    }
}
