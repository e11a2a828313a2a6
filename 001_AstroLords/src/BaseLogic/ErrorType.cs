/*
 * Enumerates the error codes base operations can return; values are implicit from 0, so inserting
 * a member renumbers every later code.
 */
using UnityEngine;

namespace BaseLogic
{
	public enum ErrorType
	{
		/// <summary>
		/// None is 0, the default value any unset ErrorType holds.
		/// </summary>
		None,
		PositionIsNotEmpty,
		WrongPosition,
		SQL_EXCEPTION,
		WrongBuildingType,
		ConstructionQueueIsBusy,
		YouNeedUpgradeMainBuilding,
		BuildingDoesNotExist,
		NotIndustrialBuildingType,
		MaxLevelReached,
		NotEnoughResources,
		BuildingAlreadyStartedOrStopped,
		WrongProductionType,
		WrongSlotId,
		BuildingIsBusy,
		IllegalMainBuildingOperation,
		WrongBaseId,
		BuildingIsNotUnderConstruction,
		ConveyorIsAlreadyStartedOrStopped,
		ConditionsAreNotFullFilled,
		WrongQuantity
	}
}
