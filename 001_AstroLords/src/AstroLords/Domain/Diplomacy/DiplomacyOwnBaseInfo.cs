/*
 * Builds a diplomacy base entry for one of the player's own bases and fills it from the player's
 * base data. The id constructor looks the base up first among the bases service's extended bases,
 * then in the current player's base model. If neither has it, the entry keeps only its id. Both
 * constructors end in CopyFrom, which also links the entry to the current player's own relation
 * from the diplomacy service.
 */
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Player;
using AstroLords.Services;

namespace AstroLords.Domain.Diplomacy
{
    /// <summary>
    /// One of the player's own bases in the own relation, described from the player's base data.
    /// </summary>
    public class DiplomacyOwnBaseInfo : DiplomacyBaseInfo
    {
        public DiplomacyOwnBaseInfo(long id)
            : base(id)
        {
            CopyFrom(FindOwnBase(id));
        }

        public DiplomacyOwnBaseInfo(BaseInfo ownBase)
            : base(ownBase.id)
        {
            CopyFrom(ownBase);
        }

        private static BaseInfo FindOwnBase(long id)
        {
            ExtendedBaseInfo extended;
            if (BasesService.instance != null && BasesService.instance.Bases != null && BasesService.instance.Bases.TryGetValue(id, out extended))
            {
                return extended;
            }
            IReadonlyBaseModel baseModel = PlayerModel.CurrPlayer != null ? PlayerModel.CurrPlayer.GetBaseModel(id) : null;
            return baseModel != null ? new BaseInfo(baseModel) : null;
        }

        private void CopyFrom(BaseInfo ownBase)
        {
            if (ownBase == null)
            {
                return;
            }
            // DiplomacyService.instance is dereferenced without a check, so it must exist by the
            // time a base is copied. ApplyBase later overwrites this link with the relation the
            // base is added to.
            relationship = DiplomacyService.instance.getRelation(PlayerModel.CurrPlayerName);
            index = ownBase.index;
            name = ownBase.name;
            Type = ownBase.Type;
            SetLocation(ownBase.Location);
            starBase = ownBase.starBase;
            movementStorage = ownBase.movementStorage;
        }
    }
}
