/*
 * Decides whether a captain can go into battle, training or a mission and shows why not. The
 * component observes one LordInfo chosen by SetObservedCaptain and redraws on observer updates, on
 * enable and when the training flag changes. Drawing goes through the static
 * UpdateCaptainAvailableStatus, which other callers can also use with their own widgets. It asks
 * GetCaptainAvailableForBattle for a verdict and a Cause, toggles the blocker object, turns the
 * Cause into a localization key, and shows the microchips object only for hunger. SetIsInProfile
 * and SetForMission only raise flags and never clear them.
 */
using AstroLords.Domain;
using static AstroLords.Domain.ShipsConfig;
using UnityEngine;
using AstroLords.Player;
using AstroLords.Domain.Missions;

public class CaptainDisabledAlert : MonoBehaviour, AstroLords.Observers.IObserver
{
    /// <summary>
    /// Reasons a captain is unavailable; None means no reason was found, and the order of checks in
    /// GetCaptainAvailableForBattle decides which one is reported.
    /// </summary>
    public enum Cause
    {
        None,
        StarbaseOff,
        CaptainInArenaBattle, // arena attack
        CaptainInMission,
        CaptainInMissionBattle,
        CaptainInTraining,
        CaptainInDefense, // arena defense
        IsHungry,
        NotEnoughminibots
    }

    [SerializeField]
    private GameObject _notAvailableParent;
    [SerializeField]
    private UILabel _notAvailableCause;
    [SerializeField]
    private GameObject _noMicrochipsParent;

    private LordInfo _observedLord;
    private bool _inProfile;
    private bool _forTraining;
    private bool _forMission;

    void AstroLords.Observers.IObserver.UpdateData(AstroLords.Observers.IObservable data)
    {
        UpdateView();
    }

    /// <summary>
    /// Looks the captain up on BaseView2.ShownPlayer and moves observer registration from the old
    /// lord to the new one. If the lookup returns null, the view is drawn as available, because a
    /// null captain passes the check.
    /// </summary>
    public void SetObservedCaptain(long id)
    {
        LordInfo newLord = BaseView2.ShownPlayer.GetGeneralById(id, false);

        if (_observedLord != null)
        {
            _observedLord.RemoveObserver(this);
        }

        if (newLord != null)
        {
            newLord.AddObserver(this);
        }

        _observedLord = newLord;
        UpdateView();
    }

    private void OnEnable()
    {
        UpdateView();
    }

    /// <summary>
    /// Unregisters so the lord stops notifying this component after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (_observedLord != null)
        {
            _observedLord.RemoveObserver(this);
        }
    }

    /// <summary>
    /// Does not redraw; the flag takes effect at the next UpdateView and makes the starbase check
    /// pass.
    /// </summary>
    public void SetIsInProfile()
    {
        _inProfile = true;
    }

    public void SetForTraining(bool forTraining)
    {
        // Skips the redraw when the flag is unchanged.
        if (_forTraining == forTraining)
        {
            return;
        }

        _forTraining = forTraining;
        UpdateView();
    }

    public void SetForMission()
    {
        _forMission = true;
    }

    private void UpdateView()
    {
        UpdateCaptainAvailableStatus(_observedLord, _notAvailableParent, _notAvailableCause, _noMicrochipsParent, _inProfile, _forTraining, _forMission);
    }

    /// <summary>
    /// Null widgets are skipped, and the return value is the verdict alone. When the captain is
    /// available, the cause None falls to the default key, so the label still gets the starbase
    /// text.
    /// </summary>
    public static bool UpdateCaptainAvailableStatus(LordInfo captain, GameObject notAvailableParent, UILabel _notAvailableCause, GameObject _noMicrochipsParent, bool isInProfile, bool forTraining, bool forMission)
    {
        CaptainDisabledAlert.Cause cause = Cause.None;

        bool captainAvailable = GetCaptainAvailableForBattle(captain, isInProfile, forTraining, forMission, out cause);

        if (notAvailableParent != null)
        {
            notAvailableParent.SetActive(!captainAvailable);
        }

        if (_notAvailableCause != null)
        {
            _notAvailableCause.text = AstroLordsLocalization.getValue(CauseToLocalizationKey(cause));
        }

        if (_noMicrochipsParent != null)
        {
            _noMicrochipsParent.SetActive(cause == Cause.IsHungry);
        }

        return captainAvailable;
    }

    public static string CauseToLocalizationKey(Cause cause)
    {
        switch (cause)
        {
            // None and any unlisted cause share the starbase key.
            case Cause.StarbaseOff:
            default:
                return "ARENA_STARBASEISOFF";
            case Cause.CaptainInArenaBattle:
                return "ARENA_GENERALINBATTLEATACK";
            case Cause.CaptainInMission:
                return "ARENA_GENERALINMISSION";
            case Cause.CaptainInMissionBattle:
                return "ARENA_GENERALINMISSION_BATTLE";
            case Cause.CaptainInTraining:
                return "ARENA_GENERALINTRAINING";
            case Cause.CaptainInDefense:
                return "ARENA_GENERALINBATTLEPROTECTION";
            case Cause.IsHungry:
                return "GENERAL_ISHUNGRY";
            case Cause.NotEnoughminibots:
                return Assets.Scripts.AstroLords.Config.AppGlobalConstants.ErrorCodes.NotEnoughMinibotsInShip;
        }
    }

    /// <summary>
    /// Checks run in order. A null captain is available. On a base, only a starbase that exists and
    /// is off blocks, and only outside the profile. Away from base and not for a mission, the
    /// captain is always unavailable. Hunger blocks unless for a mission; for training it records
    /// IsHungry but goes on, and the minibot check is skipped for training, so the result is true
    /// with cause IsHungry. For example, hungry plus low minibots for training gives true, with the
    /// microchips object shown and the blocker hidden.
    /// </summary>
    public static bool GetCaptainAvailableForBattle(LordInfo captain, bool isInProfile, bool forTraining, bool forMission, out Cause cause)
    {
        cause = Cause.None;

        if (captain == null)
        {
            return true;
        }

        if (captain.position.Type == BaseLordLocation.LordsPositionType.BASE)
        {
            if (!LordIsOnBaseWithEnabledStarbase(captain, isInProfile))
            {
                var ownBase = captain.OwnBase;

                if (ownBase != null && ownBase.Starbase != null && !ownBase.Starbase.Enabled)
                {
                    cause = Cause.StarbaseOff;
                    return false;
                }
            }
        }
        else if (!forMission)
        {
            switch (captain.position.Type)
            {
                case BaseLordLocation.LordsPositionType.BATTLE:
                case BaseLordLocation.LordsPositionType.BATTLE_TEAM:
                    cause = Cause.CaptainInArenaBattle;
                    break;
                case BaseLordLocation.LordsPositionType.MISSION:
                    // The mission is looked up on the current player, not the shown one; when no
                    // mission info is found the cause is CaptainInMission.
                    var minfo = PlayerModel.CurrPlayer.Missions.getMissionById(captain.position.BaseMissionId);
                    if (minfo != null && minfo.IsInBattle)
                    {
                        cause = Cause.CaptainInMissionBattle;
                    }
                    else
                    {
                        cause = Cause.CaptainInMission;
                    }
                    break;
                case BaseLordLocation.LordsPositionType.TRAINING:
                    cause = Cause.CaptainInTraining;
                    break;
                case BaseLordLocation.LordsPositionType.MISSION_DEFENDING_BATTLE:
                    cause = Cause.CaptainInDefense;
                    break;
            }

            // Position types not listed in the switch still return false, with cause None.
            return false;
        }

        if (captain.IsHungry && !forMission)
        {
            cause = Cause.IsHungry;

            if (!forTraining)
            {
                return false;
            }
        }

        // Low minibots block battles and missions but not training.
        if (captain.IsLowOnMinibots && !forTraining)
        {
            cause = Cause.NotEnoughminibots;
            return false;
        }

        return true;
    }

    /// <summary>
    /// The profile view bypasses the starbase check entirely.
    /// </summary>
    public static bool LordIsOnBaseWithEnabledStarbase(LordInfo captain, bool isInProfile)
    {
        if (isInProfile)
        {
            return true;
        }

        return captain.IsOnBaseWithEnabledStarbase;
    }
}
