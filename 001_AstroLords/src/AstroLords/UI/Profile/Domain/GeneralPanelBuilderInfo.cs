/*
 * Carries the inputs for building a general panel: a list of lords, the owner's name, and a
 * diplomacy base model that defaults to null and, unlike the other two, can be reassigned later.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;

namespace AstroLords.UI.Profile.Domain
{
    public class GeneralPanelBuilderInfo
    {
        public readonly List<LordInfo> lords;

        public readonly string OwnerName;

        public DiplomacyBaseInfo BaseModel;
        public GeneralPanelBuilderInfo(List<LordInfo> lords, string ownerName, DiplomacyBaseInfo baseModel = null)
        {
            this.lords = lords;
            OwnerName = ownerName;
            BaseModel = baseModel;
        }
    }
}
