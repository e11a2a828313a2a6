/*
 * Applies gradual spoilage to resource categories stored above capacity on a base. Update works in
 * whole spoil intervals since LastSpoilTime and removes the spoiled amount in the configured
 * order. It carries fractional loss over as a per-category pre-spoiled amount. PreSpoil estimates
 * the same loss over a short fixed window.
 */
using System;

using AstroLords.Base;
using AstroLords.Player;

using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;

using UnityEngine;

/// <summary>
/// Spoile neccessary stuffs in base.
/// </summary>
/// <history>
/// Created 09.02.2015
/// </history>
public class SpoilingController
{
	private const long PreSpoilDuration = 10000; // 10s

	public static void Update(IReadonlyBaseModel baseModelReadonly)
	{
		BaseModel2 baseModel = baseModelReadonly as BaseModel2;

		if (baseModel.LastSpoilTime + baseModel.SpoilInterval > AppGlobalVariables.ServerTick)
			return;

		// Whole intervals elapsed; e.g. last 10000, interval 6000 and tick 25000 give 2.
		int cyclesCount = Mathf.FloorToInt((float)(AppGlobalVariables.ServerTick - baseModel.LastSpoilTime) / baseModel.SpoilInterval);

		float spoilCoefficient = baseModel.SpoilCoeficient;

		foreach (EntityCategory cat in BasesConfig.Instance.GetSpoiledCategories())
		{
			int overlimit = baseModel.EntitiesCountByCategoryOnBase(cat) - baseModel.GetStorageCapacity(cat);
			if (overlimit > 0)
			{
				float preSpoiled = baseModel.GetPreSpoiledAmount(cat);
				// Example: overlimit 100, coefficient 0.1 and 2 cycles leave 100 * 0.81 = 81, so
				// delta = 19 plus 0.4 carried = 19.4. Then 19 are spoiled and 0.4 is kept for next
				// time.
				float delta = GetDeltaSpoiled(overlimit, spoilCoefficient, cyclesCount, preSpoiled);
				int toSpoil = Mathf.FloorToInt(delta);

				if (delta >= 1)
					SpoilAmount(cat, toSpoil, baseModel);

				baseModel.SetPreSpoiledAmount(cat, Math.Max(0, delta - toSpoil));
			}
			else
			{
				// At or under capacity, any carried fraction is dropped.
				baseModel.SetPreSpoiledAmount(cat, 0);
			}
		}
		// Advances by whole intervals only, keeping the partial one: in the example above, 25000 -
		// 3000 = 22000.
		baseModel.LastSpoilTime = AppGlobalVariables.ServerTick - (AppGlobalVariables.ServerTick - baseModel.LastSpoilTime) % baseModel.SpoilInterval;
	}

	/// <summary>
	/// Calculates how many will be spoiled.
	/// </summary>
	private static float GetDeltaSpoiled(int overlimit, float spoilCoefficient, int cycles, float preSpoiled)
	{
		float remaindered = overlimit * Mathf.Pow(1 - spoilCoefficient, cycles);
		return overlimit - remaindered + preSpoiled;
	}

	/// <summary>
	/// Spoils the amount within given category, sorted by spoiling order.
	/// </summary>
	private static void SpoilAmount(EntityCategory category, int amount, BaseModel2 baseModel)
	{
		foreach( EntityType type in BasesConfig.Instance.GetSpoilOrder(category))
		{
			int left = baseModel.EntitiesCountOnBase(type);
			if (left <= 0)
				continue;

			// Takes from each type in spoil order until the amount is used up; if the types run
			// out first, the rest is dropped.
			int curDelta = Mathf.Min(amount, left);
			amount -= curDelta;
			baseModel.SubtractEntitiesCountOnBase(type, curDelta);
			if (amount == 0)
				break;
		}
	}

	/// <summary>
	/// Given entity type, count and base; returns how much can be put into base without spoiling.
	/// </summary>
	public static int PreSpoil(int count, EntityType type, long baseId)
	{
		IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer.GetBaseModel(baseId);
		if (baseModel == null)
			return count;

		if (!BasesConfig.Instance.CanBeSpoiled(type))
			return count;

		int previouslyInBase = baseModel.EntitiesCountOnBase(type);
		// The count is capped by what the base holds of this type. The loss estimated over
		// PreSpoilDuration, in whole intervals, is subtracted from that holding and clamped to
		// 0..count.
		count = Mathf.Min(count, previouslyInBase);
		EntityCategory category = Entity.EntityTypeToCategory(type);
		int capacity = baseModel.GetStorageCapacity(category);
		int categoryAlreadyInBase = baseModel.EntitiesCountByCategoryOnBase(category);
		if (categoryAlreadyInBase <= capacity)
			return count;

		float delta = GetDeltaSpoiled(categoryAlreadyInBase - capacity, baseModel.SpoilCoeficient, (int)(PreSpoilDuration / baseModel.SpoilInterval), 0);
		int lost = Mathf.RoundToInt(delta);
		return Mathf.Clamp(previouslyInBase - lost, 0, count);
	}
}
