using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Player;

namespace AstroLords.Domain
{
    /// <summary>
    /// What the hangar can load from a base, read when it is made: the shells stored on the base,
    /// its minibots and the player's contracts.
    /// </summary>
    public class StoreInfo
    {
        public readonly List<BaseWeaponInfo> weapons = new List<BaseWeaponInfo>();
        public readonly List<ContractModel> contracts = new List<ContractModel>();
        public readonly int minibots;

        public StoreInfo(long baseId, long playerId)
        {
            PlayerModel player = PlayerModel.GetPlayer(playerId);
            if (player == null || player.GetBaseModel(baseId) == null)
            {
                return;
            }
            foreach (EntityType shell in Entity.ReturnAllEntityTypeByCategory(EntityCategory.Shell))
            {
                int quantity = player.EntitiesCount(shell, baseId);
                if (quantity > 0)
                {
                    weapons.Add(new BaseWeaponInfo(quantity, shell));
                }
            }
            minibots = player.EntitiesCount(EntityType.Minibot, baseId);
            contracts.AddRange(player.Cards.GetContracts());
        }
    }
}
