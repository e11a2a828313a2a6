/*
 * Fills one lord row of a mission result: name, level, ship and general icons, status text and a
 * background colour chosen by state, plus minibot health shown as text and as a bar.
 */
using UnityEngine;

/// <summary>
/// Behaviour for IncomingAttackSlotResultsObserver prefabs.
/// Changes state sprite.
/// </summary>
using AstroLords.Domain.Missions.Result;

public class MissionGeneralResultSlotObserver : BaseDataTypeObserverBehaviour<MissionResutLordInfo>
{
    [SerializeField]
    private Color[] stateColor;


    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private UILabel _level;

    [SerializeField]
    private UILabel _health;

    [SerializeField]
    private UISprite _shipIcon;

    [SerializeField]
    private UISprite _generalIcon;

    [SerializeField]
    private UITiledSprite _back;

    [SerializeField]
    private UILabel _statusLabel;
    [SerializeField]
    private UITiledSprite _progressSprite;
    [SerializeField]
    private UILabel _minibotsLabel;

    protected override void DataHasChanged(string key, MissionResutLordInfo data)
    {
        base.DataHasChanged(key, data);

        _name.text = data.name;
        _level.text = data.level.ToString();
        _shipIcon.spriteName = data.ship.shipType.ToString();
        _shipIcon.MakePixelPerfect();
        // The icon is first sized to its sprite, then shrunk to 80%.
        _shipIcon.transform.localScale *= 0.8f;
        // Health never shows more than the limit; e.g. 120 of 100 reads 100/100.
        _health.text = Mathf.Min(data.shipMinibotCurrent, data.shipMinibotLinit)  + "/" + data.shipMinibotLinit;
        _statusLabel.text = AstroLordsLocalization.getValue(data.state.ToString());
        // stateColor is indexed by the state's numeric value, so it needs an entry for each state
        // in use.
        _back.color = stateColor[(int)data.state];
        _generalIcon.spriteName = data.iconName;
        var change = (float)data.shipMinibotCurrent/(float)data.shipMinibotLinit;

        // Bar width is the ratio times 97; e.g. 30 of 60 gives 48.5.
        _progressSprite.gameObject.transform.localScale = new Vector3(change * 97, 12, 1);
        if(_minibotsLabel != null)
        {
            _minibotsLabel.text = data.shipMinibotCurrent+ "/" + data.shipMinibotLinit;
        }
    }
}
