/*
 * The battle minimap's marks: one per ship shown on it, by ship id, with the ship's type, team,
 * whether it is the player's own, and where it is and faces. Positions are kept as fractions of
 * the battle scene (0..1 on each axis), as the map draws them. Init starts a battle's map empty.
 */
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Domain;
using Battle;
using UnityEngine;

public static class MiniMapController
{
    private class Mark
    {
        public ShipType Type;
        public bool IsCurrent;
        public AppGlobalConstants.UserTeam Team;
        public Vector2 Position;
        public Vector2 Direction;
    }

    private static readonly Dictionary<long, Mark> _marks = new Dictionary<long, Mark>();

    public static int Count
    {
        get { return _marks.Count; }
    }

    public static void Init()
    {
        _marks.Clear();
    }

    public static void AddItem(long shipId, ShipType type, bool isCurrent, AppGlobalConstants.UserTeam team, Vector3 position, Vector3 right)
    {
        Mark mark = new Mark();
        mark.Type = type;
        mark.IsCurrent = isCurrent;
        mark.Team = team;
        _marks[shipId] = mark;
        Place(mark, position, right);
    }

    public static void UpdateItem(long shipId, Vector3 position, Vector3 right)
    {
        Mark mark;
        if (_marks.TryGetValue(shipId, out mark))
        {
            Place(mark, position, right);
        }
    }

    public static void RemoveItem(long shipId)
    {
        _marks.Remove(shipId);
    }

    public static void RemoveAll()
    {
        _marks.Clear();
    }

    private static void Place(Mark mark, Vector3 position, Vector3 right)
    {
        BattleConfig config = BattleConfig.Instance;
        float width = Mathf.Max(1, config.SceneWidth);
        float height = Mathf.Max(1, config.SceneHeight);
        mark.Position = new Vector2(Mathf.Clamp01(position.x / width), Mathf.Clamp01(position.y / height));
        Vector2 direction = new Vector2(right.x, right.y);
        mark.Direction = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.right;
    }
}
