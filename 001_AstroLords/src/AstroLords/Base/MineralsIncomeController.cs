/*
 * Credits a base's mineral income at most once per UpdateInterval of server ticks, and stops
 * accrual while minerals are at or above resource storage capacity.
 */
using AstroLords.Base;
using AstroLords.Buffs;
using AstroLords.Domain;

namespace AstroLords.Base {
	class MineralsIncomeController {
		const long UpdateInterval = 1000;

		public MineralsIncomeController () {}
		public static void Update(BaseModel2 baseModel)
		{
			if (baseModel.PrevMineralsIncomeUpdate + UpdateInterval > Assets.Scripts.AstroLords.Config.AppGlobalVariables.ServerTick)
				return;
			int storageCapacity = baseModel.GetStorageCapacity(EntityCategory.Resource);
			// The hourly rate is spread per second, so 7200 per hour gives 2.0.
			float incomePerSecond = baseModel.MineralsIncomePerHour / 3600.0f;
			if (baseModel.EntitiesCountOnBase(EntityType.Minerals) >= storageCapacity)
				incomePerSecond = 0;
			
			baseModel.UpdateMineralsIncomeProgress(incomePerSecond);
			if (baseModel.MineralsIncomeFractional > 1){
				// Only the whole part is credited, so 2.6 yields 2.
				int wholePart = (int)baseModel.MineralsIncomeFractional;
				float fractionalPart = baseModel.MineralsIncomeFractional - wholePart;
				baseModel.OnMineralsMined(wholePart);
			}
		}
	}
}
