/*
 * Keeps the latest battle statistics in a static list and answers count queries over it.
 * ParseStatistics replaces the whole list. ReturnQuantity sums the Quantity of the entries that
 * pass its filters.
 */
using System;
using System.Collections;
using Astrolords.Datatypes;
using System.Collections.Generic;
using Assets.Scripts.Common;
using AstroLords.Domain;

public static class BattleStatisticManager
{
	/// <summary>
	/// The list is public and static, so every caller shares it and each parse overwrites it.
	/// </summary>
	public static List<BattleStatisticContainer> StatisticArray = new List<BattleStatisticContainer>();
	
	public static void ParseStatistics(ArrayList data)
	{
		StatisticArray.Clear();
		
		foreach(CommandData commandData in data)
		{
			var container = new BattleStatisticContainer(commandData);
			StatisticArray.Add(container);
		}
	}
	
	/// <summary>
	/// Adds the active and inactive counts, so the fight state is ignored.
	/// </summary>
	public static int ReturnQuantity(bool vsAlien, int creditsBet, BattleType type, RespawnableMode respawn)
	{
		return ReturnQuantity(vsAlien, creditsBet, type, respawn, true) + 
			ReturnQuantity(vsAlien, creditsBet, type, respawn, false);
	}
    /// <summary>
    /// The alien flag, bet and active state must match exactly. BattleType.Unknown and
    /// RespawnableMode.Both act as wildcards. For example, entries of two types with quantities 3
    /// and 2 give 5 when the type is Unknown.
    /// </summary>
    public static int ReturnQuantity(bool vsAlien, int creditsBet, BattleType type, RespawnableMode respawn, bool isActive)
	{
		if (StatisticArray.Count == 0) return 0;
		int result = 0;
		
		foreach(BattleStatisticContainer item in StatisticArray)
		{
			if (vsAlien != item.IsAlien) continue;
			
			// The bet is compared with the entry's bet container through ReturnQuantityIfOneKey.
			if (creditsBet != item.BetContainer.ReturnQuantityIfOneKey()) continue;
			
			if (type != item.Type && type != BattleType.Unknown) continue;
			
            if (respawn != item.Respawnable && respawn != RespawnableMode.Both) continue;

            if (isActive != item.IsActiveFight) continue;
            
            
			result += item.Quantity;
		}
		
		return result;
	}
	
	/// <summary>
	/// Sums every entry without any filter.
	/// </summary>
	public static int ReturnTotalQuantity()
	{
		int result = 0;
		
		foreach(BattleStatisticContainer item in StatisticArray)
			result += item.Quantity;
		
		return result;
	}
}
