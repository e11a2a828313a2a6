/// <summary>
/// Groups path-like string names for pop-up windows; every one except AcceptPopUp begins with one
/// or more feature folders such as Diplomacy, Missions, OortCloud, Starbase, Hangar or Arena.
/// Member names do not always mirror their values: Autoload points to an Arena auto-equip entry and
/// StarbaseRepairPopUp to a Hangar one, so search by value when tracing a window. All members are
/// const, so C# copies each value into the code that reads it, and a changed string takes effect
/// only where that code is recompiled.
/// </summary>
public static class PopUps
{
    public const string AcceptPopUp                  = "accept_popUp";
    public const string DeutriumConfirm              = "Premium/Deuterium_confirm";

    public const string Espionage                    = "Diplomacy/Espionage/espionage_pop_up";
    public const string SpyTeleportConfirmation      = "Missions/Espionage/SpyTeleportConfirmationPopup";
    public const string SendPirateRaidSpies          = "Missions/PirateRaid/send_spy_popup";
    public const string Attack                       = "Diplomacy/SendMissionWithCaptains";
    public const string SendSpies                    = "Missions/Espionage/send_spy_window";

    public const string CounterEspionage             = "Diplomacy/Espionage/contr_espionage_pop_up";

    public const string SendExplorers                = "Missions/Explorers/send_explorers_popup";

    public const string BreakUnion                   = "Diplomacy/Unions/alliance_disolve_popup";
    public const string InspectUnion                 = "Diplomacy/Unions/Ally_scan_pop_up ";
    public const string CounterEspionageUnion        = "Diplomacy/Unions/contr_espionage_allice_hel_pop_up";

    public const string Sabotage                     = "Diplomacy/SabotagePopup";

    public const string Transportation               = "OortCloud/TransportationPopup";
    public const string OortInfo                     = "OortCloud/InfoPopup";

    public const string AutoEspionage                = "OortCloud/AutoLocalService/send_spy_popup";
    public const string AutoExploration              = "OortCloud/AutoLocalService/send_explorers_popup";

    public const string StarbaseEquipmentInfoPopUp   = "Starbase/StarbaseEquipmentInfoPopUp";
    public const string StarbaseUpgradePopUp         = "Starbase/Upgrade_window";
    public const string StarbaseRepairPopUp          = "Hangar/RadarCannonsRepairPopup";

    public const string Autoload                     = "Arena/auto_equip_popup";
    
}
