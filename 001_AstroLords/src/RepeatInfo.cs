/*
 * A battle replay in a profile's lists: {"battleId", "name", "preset", "type" (BattleType number
 * or server name), "date": server ms, "isWin": bool, "ships": [{"teamName": "RED"|"BLUE",
 * "shipType": ShipType, "level": n, "deathCount": n}]}. type is kept as the server name of the
 * battle type, as the localization keys use it.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Common;
using Astrolords.Datatypes;
using AstroLords.Domain;

public class RepeatInfo
{
    public class Ship
    {
        public Ship(CommandData data)
        {
            TeamName = data.GetString("teamName", string.Empty).ToUpper();
            ShipType = (ShipType)data.GetInt("shipType", (int)ShipType.NONE);
            Level = data.GetInt("level", 0);
            DeathCount = data.GetInt("deathCount", 0);
        }

        public string TeamName { get; private set; }

        public ShipType ShipType { get; private set; }

        public int Level { get; private set; }

        public int DeathCount { get; private set; }
    }

    public readonly string id;
    public readonly string name;
    public readonly string preset;
    public readonly string type;
    public readonly long date;
    public readonly bool isWin;
    private readonly List<Ship> _ships = new List<Ship>();

    public RepeatInfo(CommandData data)
    {
        id = data.GetString("battleId", string.Empty);
        name = data.GetString("name", string.Empty);
        preset = data.GetString("preset", string.Empty);
        type = ReadType(data);
        date = data.GetLong("date", 0L);
        isWin = data.GetBool("isWin", false);

        ArrayList ships = data.GetArray("ships", null);
        if (ships != null)
        {
            foreach (CommandData shipData in ships)
            {
                _ships.Add(new Ship(shipData));
            }
        }
    }

    /// <summary>
    /// A replay known only by battle id, with the name it is to be saved under.
    /// </summary>
    public RepeatInfo(string battleId, string name)
    {
        id = battleId;
        this.name = name;
        preset = string.Empty;
        type = string.Empty;
    }

    private static string ReadType(CommandData data)
    {
        if (!data.ContainsKey("type"))
        {
            return string.Empty;
        }
        object raw = data.GetRawValue("type");
        if (raw is int || raw is long || raw is double || raw is float)
        {
            return Entity.BattleTypeToString((BattleType)data.GetInt("type"));
        }
        return data.GetString("type", string.Empty);
    }

    public List<Ship> Ships
    {
        get { return _ships; }
    }

    public string dateFormatted
    {
        get { return date > 0 ? DateUtils.getDateWithTime(date) : string.Empty; }
    }
}
