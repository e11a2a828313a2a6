/*
 * Brings a destroyed ship back at the server's position and hit points. Execute fetches the ship
 * from the manager's destroyed ships and refuses a zero-HP respawn with an error log. For the
 * player's own ship it also centers the camera on the ship and raises OnRespawn; other ships only
 * respawn.
 */
using System;
using Battle;
using UnityEngine;
using Astrolords.Datatypes;
using Battle.BattleEvents;

public class EventRespawn : BattleEvent
{
    [CommandDeserializable("shipId")] private readonly int _shipId;
    private readonly int _hp;
    private readonly Vector2 _position = Vector2.zero;

    public EventRespawn(CommandData data, long battleServerTime) : base(data, battleServerTime)
    {
        CommandDeserializer.Deserialize(this, data);
        _position = data.GetVector2("position");
        _hp = data.GetInt("hp");
    }

    public static event Action OnRespawn;

    public override void Execute()
    {
        var ship = BattleInstance.Instance.shipManager.GetDestroyedShipForRespawn(_shipId, true);
        AppUtils.Assert(ship != null, "Ship wasn't found! Id: " + _shipId + ", coords: " + _position);

        // The zero check comes after the lookup, so a missing ship is reported before the HP is
        // checked.
        if (_hp == 0)
        {
            Debug.LogError("Respawn with 0 HP not allowed. Ship Id: " + _shipId);
            return;
        }
                
        ship.Respawn(_position, _hp);
        
        if(ship.Id != BattleInstance.CurrentShip.Id)
            return;
        
        AstroLords.Battle.BattleCameraController.Instance.CenterCameraOn(ship.Position);
        if (OnRespawn != null) OnRespawn();
    }

    public override string ToString()
    {
        return string.Format("EventRespawn: shipId {0}, coords {1}", _shipId, _position);
    }

    public override void ImmediateExecute()
    {
        
    }
}
