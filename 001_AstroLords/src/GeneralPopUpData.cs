/*
 * Read-only arguments for a general popup: the lord, the owner name, whether it was opened from a
 * profile, and the owner's player type.
 */
using AstroLords.Domain;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using UnityEngine;

public sealed class GeneralPopUpData
{
    public readonly LordInfo LordInfo;
    public readonly string OwnerName;
    public readonly bool IsOpenFromProfile;
    public readonly PlayerType playerType;

    public GeneralPopUpData(LordInfo LordInfo, string ownerName, bool isOpenFromProfile, PlayerType playerType = PlayerType.USER)
    {
        this.LordInfo = LordInfo;
        // Stores the name already localized for its player type instead of the raw username;
        // playerType defaults to USER.
        OwnerName = DiplomacyService.GetLocalizedUsername(ownerName, playerType);
        IsOpenFromProfile = isOpenFromProfile;
        this.playerType = playerType;
    }
}
