/*
 * Fills one row for a battle invitation: the inviter's name, an optional bet, a localized battle
 * type and an optional avatar. Joining shows a waiting popup, asks ArenaController to join the
 * invitation's existing battle, and opens the battle lobby only on success.
 */
using System;
using AstroLords.Player;
using AstroLords.Services;
using Arena;
using AstroLords.Buildings.View;
using UnityEngine;
using Assets.Scripts.Common;

public class InvintationItem : MonoBehaviour
{
    [SerializeField]
    UILabel _name;

    [SerializeField]
    ProductInfoView _bet;

    [SerializeField]
    UILabel _battleType;
    [SerializeField]
    UITexture avatarIcon;

    [SerializeField]
    AvatarView _avatarView;

    PresetBattleModel _info;

    public void SetInfoInRow(PresetBattleModel info)
    {
        _info = info;
        _name.text = info.InviterName;
        // The bet, avatar texture and avatar view are each checked for null, so the row also works
        // in layouts that lack them.
        if (_bet != null)
        {
            // The bet widget is hidden when the single-key quantity is 0 or less, but Init still
            // runs with that type and quantity.
            int quantity = info.Bet.ReturnQuantityIfOneKey();
            _bet.gameObject.SetActive(quantity > 0);
            _bet.Init(info.Bet.ReturnQuantityTypeIfOneKey(), quantity);
        }
        // VsAlien is inverted here. A battle against aliens picks the VS_ALIENS key for Training,
        // TeamDeathMatch, DeathMatch and SmartTeamDeathMatch, for example
        // ARENA_TRAINING_VS_ALIENS. Duel, Quest and BossFight use one key either way, and any
        // other type leaves the label unchanged.
        SetBattleType(info.Type, !info.VsAlien);
        if (avatarIcon != null)
        {
            // The texture is delivered through SetTexture, which ignores the owner name it is
            // given.
            BaseService<AvatarDownloadService>.instance.GetPlayerAvatarTextureByGuid(info.OwnerName, info.OwnerAvatarId, SetTexture);
        }
        if (_avatarView != null)
        {
            _avatarView.SetUser(info.InviterName, info.OwnerAvatarId);
        }
    }

    void SetBattleType(BattleType type, bool isAstroChoice)
    {
        switch (type)
        {
            case BattleType.BossFight:
                {
                    _battleType.text = AstroLordsLocalization.getValue("ARENA_BOSS_FIGHT");
                }
                break;
            case BattleType.Training:
                {
                    if (isAstroChoice)
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_TRAINING");
                    }
                    else
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_TRAINING_VS_ALIENS");
                    }
                }
                break;
            case BattleType.TeamDeathMatch:
                {
                    if (isAstroChoice)
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_TEAM_DEATH_MATCH");
                    }
                    else
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_TEAM_DEATH_MATCH_VS_ALIENS");
                    }
                }
                break;
            case BattleType.DeathMatch:
                {
                    if (isAstroChoice)
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_DEATH_MATCH");
                    }
                    else
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_DEATH_MATCH_VS_ALIENS");
                    }
                }
                break;
            case BattleType.Duel:
                {
                    if (isAstroChoice)
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_DUEL");
                    }
                    else
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_DUEL");
                    }
                }
                break;
            case BattleType.Quest:
                {
                    if (isAstroChoice)
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_QUEST");
                    }
                    else
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_QUEST");
                    }
                }
                break;
            case BattleType.SmartTeamDeathMatch:
                {
                    if (isAstroChoice)
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_SMART_TEAM_DEATH_MATCH");
                    }
                    else
                    {
                        _battleType.text = AstroLordsLocalization.getValue("ARENA_SMART_TEAM_DEATH_MATCH_VS_ALIENS");
                    }
                }
                break;
        }
    }

    void SetTexture(Texture text, string awatarOwnerName)
    {
        if (avatarIcon != null)
        {
            avatarIcon.mainTexture = text;
        }
    }

    void JoinClik()
    {
        WaitingTimerPopup.Show();
        ArenaController.JoinBattle(_info.ExistingId, OnJoinBattle);
    }

    /// <summary>
    /// The waiting popup is hidden whatever the result; a failed join leaves the row as it is.
    /// </summary>
    void OnJoinBattle(bool success)
    {
        WaitingTimerPopup.Hide();
        if (!success)
        {
            return;
        }
        BattleLobbyView.ShowFromPresetBattle();
    }
}
