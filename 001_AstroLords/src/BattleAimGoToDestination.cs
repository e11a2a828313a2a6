/*
 * Battle aim that ships of the aim's team reach a point, read from "coords". An optional
 * "shipTypes" array of names can limit which ship types count.
 */
using System;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using UnityEngine;

public class BattleAimGoToDestination : BattleAim
{
    public const string ConstName = "ARRIVE_TO_DESTINATION";
    public readonly Vector2 Destination;

    public readonly ReadonlyList<ShipType> ShipTypes;

    public BattleAimGoToDestination(string name, CommandData data)
		: base(name, data)
    {
        Destination = data.GetVector2("coords");
        var types = new List<ShipType>();
        var typesString = data.GetArray("shipTypes", null);
        // Each name goes through Enum.Parse, which throws on a name that is not a ShipType.
        if (typesString != null) foreach (string type in typesString) types.Add((ShipType)Enum.Parse(typeof(ShipType), type));
        // A missing array leaves ShipTypes null, which ShipFits treats as "any type fits".
        ShipTypes = typesString != null ? new ReadonlyList<ShipType>(types) : null;
    }

    public bool ShipFits(ShipBase ship)
    {
        // Ships from another team never fit, whatever their type.
        if (Team != ship.UserTeam) return false;
        if (ShipTypes == null || ShipTypes.Contains(ship.TypeOnServer)) return true;
        return false;
    }
}
