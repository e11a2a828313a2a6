/*
 * A read-only record of one battle statistics entry, read from command data in its constructor. It
 * holds the active flag, respawn mode, bet, alien flag, count and battle type.
 * BattleStatisticManager filters and sums these records.
 */
using System;
using Astrolords.Datatypes;
using AstroLords.Domain;
using Assets.Scripts.Common;

public class BattleStatisticContainer
{
	public BattleStatisticContainer(CommandData data)
	{
        IsActiveFight = data.GetBool("isActive");

        Respawnable = (RespawnableMode)data.GetInt("respawnable");

		// BattleStatisticManager matches the bet through ReturnQuantityIfOneKey on this container.
		BetContainer = new AstroLords.Domain.EntityContainer(data.GetCommandData("bet"));
		IsAlien = data.GetBool("alien");
		// The number of battles this entry stands for, which the manager sums.
		Quantity = data.GetInt("quantity");
		Type = (BattleType)data.GetInt("type");
	}
	
    public bool IsActiveFight { get; private set; }

	public RespawnableMode Respawnable { get; private set; }

    public EntityContainer BetContainer { get; private set; }

    public bool IsAlien { get; private set; }

    public int Quantity { get; private set; }

    public BattleType Type { get; private set; }

    public GameMode Mode { get; private set; }
}
