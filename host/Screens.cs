// The engine's part of the screens: the scripts that each scene file and each popup prefab of the missing art
// holds, registered with the engine stand-in (scripts only, no art). Program uses it for the start; tests open
// their screens through it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Register must run before any scene loads, the login scene included, because every script
    /// name in these tables resolves through Script, which searches the types Register stores.
    /// Program calls it before Application.LoadLevel("login"). Each table row is matched by the
    /// script's simple type name, so a row for a name the game assembly lacks fails with
    /// ArgumentException when that row is used.
    /// </summary>
    public static class Screens
    {
        // Scene objects, in the order they wake; "Object: Script, Script" puts the scripts on one object, and a
        // script standing alone goes on an object named after it. Every scene has an NGUI root with its camera.
        static readonly Dictionary<string, string[]> Scenes = new Dictionary<string, string[]>
        {
            { "login", new[] { "FacebookController", "TwitterController", "VKController", "SteamController", "IAPController", "TapJoyController", "StatsController", "Pushwoosh: PushNotificationsController" } },
            { "base", new[] { "MainCameraOnBase: Camera, InertialCameraManager, MainCameraOnBase", "UINotificationController", "LogOutButton", "BuildingsPoolManager",
                "BaseNavigationPanel", "SceneButtonsView", "RatingController", "ControlPanel", "WorkersVisualizationSettings", "AsteroidSelectionPanelView", "TutorialView", "WaitingMissionBattlesView" } },
            { "loading", new[] { "LoadingSceneView" } },
            { "oortCloud", new[] { "Main Camera: Camera, ExtendedTBDragOrbit", "OortGUIView", "OortHighlightManager", "OortController", "OortView2", "SelectedOortObjectsView", "TrajectoryPreview",
                "BaseNavigationPanel", "SceneButtonsView", "WaitingMissionBattlesView",
                "OortController/Filter/Enemy: OortFilterObserver", "OortController/HexInfo: HexInfoObserverBehaviour", "OortController/HexInfo/_sectorItemsPanel/Items: UIDraggablePanel",
                "OortController/HexInfo/_sectorItemsPanel/Items/Table: ExtendedUITable", "OortController/HexInfo/_sectorItemsPanel/Items/Table/SelectedItem: RadarSectorItemObserverBehaviour" } },
            { "fight", new[] { "Main Camera: Camera, BattleCameraController", "FightGUI: FightGUIView", "Fight: FightView", "FightGUI/Camera: Camera, UICamera", "BattleClient", "BattleResourceContainer",
                "FightGUI/_battleGUIParent/BattleGUI: BattleGUIView, BattleGUI", "FightGUI/_battleGUIParent/BattleMessages: BattleMessages",
                "FightGUI/_battleGUIParent/WaitForPlayersTip: WaitForPlayersTip", "FightGUI/_arenaGUIParent/ArenaButtons: ArenaButtons", "ArenaStarbaseView", "ArenaNavigationPanel",
                "ShellTrajectoryPreview", "BaseNavigationPanel", "SceneButtonsView", "WaitingMissionBattlesView" } },
            { "hangar", new[] { "Main Camera: Camera, SwitchableCameraManager", "hangarProtectionButtons", "HangarView2", "HangarUiController: UINotificationController, PopUpController, HangarUiController, HangarController",
                "HangarNavigationPanel", "HangarWeaponPanel", "CaptainsPanel", "hangarProtectionButtons/_starbaseView: StarbaseCannonsView",
                "HangarUiController/General: GeneralObserver" } },
            { "debugPanel", new string[0] },
        };

        // Popup prefabs (the names the code opens) and the scripts each holds.
        static readonly string[,] Popups =
        {
            { "Arena/BattleLobbyPopup", "BattleLobbyView, InviteButtonOnArena" }, { "Arena/HireLordView", "HireLordView" }, { "Arena/InviteConfirmationPopup", "InvitationArrivedWindow" },
            { "Auction/AuctionPopup", "AuctionController" },
            { "Base/Buildings/AsteroidPopup", "AsteroidPopup" }, { "Base/Buildings/BuildingPopup", "BuildingPopup" }, { "Base/Buildings/BuildingSelectPlacePopup", "BuildingSelectPlaceView" },
            { "Base/Buildings/ConstructionWindow", "UIConstructionWindow" }, { "Base/Buildings/SelectBranch", "SelectBranchPopup" }, { "Base/Buildings/UpgradePopup", "UpgradeBuildingView" },
            { "Base/BuyPremiumAsteroid", "BuyPremiumAsteroidView" }, { "Base/PremiumAsteroidPreview", "BuyPremiumAsteroidView" }, { "Base/SettingsPopup", "GraphicsSettingBehaviour" },
            { "Battle/BattleResultWindow", "BattleResultWindow" }, { "Battle/BattleResultWindowBF", "BattleResultWindowBF" }, { "Battle/BattleResultWindowDM", "BattleResultWindowDM" },
            { "Battle/BattleStartWaiting", "BattleStartWaitingView" }, { "Battle/LeaveBattlePopup", "LeaveBattlePopup" }, { "Battle/LevelUpPopup", "GeneralLevelUpPopup" },
            { "Battle/RespawnPopup", "RespawnWindow" }, { "Battle/UsedWeaponsPopup", "UsedWeaponsPopup" },
            { "Chat/Chat", "ChatView" }, { "Chat/ChatManage", "ChatManageUI" }, { "Chat/ChatSettings", "ChatSettingsView" },
            { "Clan/ClanCreationPopup", "CreateClanView" }, { "Clan/ClanInvitationsPopup", "ClanInvitationsView" }, { "Clan/ClanMemberPopup", "ClanMemberView" }, { "Clan/ClanPopup", "ClanView" },
            { "DailyPrize/DailyPrizePopup", "DailyPrizeView" }, { "DeuteriumExchangeGUI/PaymentMethodSelectionPopup", "PaymentMethodSelection" },
            { "DeuteriumExchangeGUI/IAPPopup", "IAPView" }, { "DeuteriumExchangeGUI/TritiumConverterPopup", "TritiumToDeuteriumConverter" },
            { "Diplomacy/DiplomacyPopup", "DiplomacyPopup, DiplomacyController, DiplomacyRelationsView" }, { "Diplomacy/DiplomacyRelationPopup", "DiplomacyRelationView" },
            { "Diplomacy/Espionage/contr_espionage_pop_up", "CounterEspionagePopUpObserver" }, { "Diplomacy/Espionage/espionage_pop_up", "EspionagePopUpBehaviour" },
            { "Diplomacy/SabotagePopup", "SabotagePopUpObserver" }, { "Diplomacy/SendMissionWithCaptains", "SendMissionWithCaptainsPopup" },
            { "Diplomacy/Unions/Ally_scan_pop_up ", "InspectUnionBasesObserver" }, { "Diplomacy/Unions/contr_espionage_allice_hel_pop_up", "UnionCounterEspionageObserver" },
            { "EventsQuests/EventsQuests", "EventsQuestsView" }, { "EventsQuests/QuestNotification", "QuestNotificationView" }, { "EventsQuests/QuestRewardInfoPopup", "QuestRewardInfoPopup" },
            { "General/AgreePopup", "AgreePopUP" }, { "General/AlertPopup", "StringAlertPopup" }, { "General/AlertWithButtonPopup", "AlertWithButton" },
            { "General/AutoClosedAlert", "AutoClosedAlert" }, { "General/BuffableInfoPopup", "BuffableInfoPopupView" }, { "General/BuffablePopup", "BuffablePopup" },
            { "General/CardHolderViewPopup", "CardHolderView" }, { "General/ConfirmPopup", "ConfirmationPopup" }, { "General/CountablesPopup", "EntityContainerView" },
            { "General/ElementSelectionPopup", "ElementSelectionPopup" }, { "General/GeneralInfoPopup", "GeneralInfoPopup" }, { "General/GeneralInfoPopup2", "GeneralInfoPopup2" },
            { "General/InputStringPopup", "InputStringPopup" }, { "General/QualityConfirmPopup", "QualityConfirmationPopup" }, { "General/SelectBoolPopup", "ConfirmationPopup" },
            { "General/SelfRepairPopup", "SelfRepairView" }, { "General/SelfRepairPopupLoading", "SelfRepairView" }, { "General/SmilesSelectionPopup", "ElementSelectionPopup" },
            { "General/SpendingConfirmationPopup", "SpendingConfirmationPopup" },
            { "Hangar/BuyPremiumShipPopup", "BuyPremiumShipPopup" }, { "Hangar/CaptainInfoPopup", "CaptainPopup" }, { "Hangar/GeneralTrainingInProgressPopup", "PopUpTrainingLordInProgress" },
            { "Hangar/GeneralTrainingPopup", "PopUpLordTraining" }, { "Hangar/PopupContractApply", "ContractApplyPopupView" }, { "Hangar/PopupEnhancement", "EnhancmentPopUpObserver" },
            { "Hangar/PopupOfficers", "EnhancmentPopUpObserver" }, { "Hangar/RadarCannonsRepairPopup", "StarbaseEquipmentRepairPopup, StarbaseRepairPopUpObserver" },
            { "Hangar/SetUnsetArtifactImprovePopup", "SetUnsetCardPopup" }, { "Hangar/SetUnsetCardPopup", "SetUnsetCardPopup" }, { "Hangar/SetUnsetOfficerPopup", "SetUnsetCardPopup" },
            { "Hangar/SkillInfoPopup", "SkillInfoView" }, { "Hangar/StarbaseInfoPopup", "StarbasePopup" }, { "Hangar/WeaponInfoPopup", "WeaponInfoPopup" },
            { "Hangar/WeaponTransactionPopup", "WeaponTransactionView" }, { "Hangar/ZoomedShipPopup", "ZoomedShipPopup" },
            { "InternalMail/MailPopup", "MailPopupView" },
            { "Market/MarketAutopurchasePopup", "MakeAutoPurchasePopUpObserver" }, { "Market/MarketPopup", "TradeController" }, { "Market/MarketBuyPopup", "MakePurchasePopUpObserver" }, { "Market/MarketSellPopup", "MakeSalePopUpObserver" },
            { "Missions/Espionage/EspionageResultsPopup", "EspionageArrivedPopUpObserver" },
            { "Missions/Espionage/send_spy_window", "SendSpiesPopUpObserver" }, { "Missions/Explorers/send_explorers_popup", "SendExplorersPopUpDataBehaviour" },
            { "Missions/MissionBattleLobbyPopup", "MissionBattleLobbyView" }, { "Missions/MissionsPopup", "MissionsPopup" }, { "Missions/PirateRaid/send_spy_popup", "SendSpiesPopUpObserver" }, { "Missions/PirateRaid/send_spy_popupInProgess", "SendSpiesInProgressObserver" },
            { "Missions/SendCyborgsPopup", "SendMissionWithCyborgsPopup" }, { "Missions/attack_results_pop_up", "MissionDetailPopUpObserver" },
            { "News/NewsPopup", "NewsView" },
            { "OortCloud/AsteroidManeuringPopup", "OortAsteroidUIView" }, { "OortCloud/ManeuverToPointConfirmation", "ManeuverToPointConfirmation" },
            { "OortCloud/OortEntityDetailsPopup", "OortEntityUIView" }, { "OortCloud/TransportationPopup", "TransportationPopUpObserver" }, { "OortCloud/OortSettings", "OortSettingsTabView" },
            { "Premium/ManagePremiumServicePopup", "ManagePremiumServicePopup" }, { "Premium/PremiumServicesView", "PremiumServicesView" },
            { "Profile/ProfileAccountSettingsPopup", "AccountSettingsView2, AccountSettingsBehaviour" }, { "Profile/ProfileChangeNamePopUp", "ProfileChangeNamePopUp" }, { "Profile/ProfileAwardInfoPopUp", "AchievementView" }, { "Profile/ProfileChooseGiftPopUp", "ChooseGiftView" },
            { "Profile/ProfileGiftInfoPopUp", "GiftView" }, { "Profile/ProfileGiftSendPopUp", "GiftConfigView" }, { "Profile/ProfileInventoryPopUp", "InventoryPopup" },
            { "Profile/ProfilePopup", "ProfileController, ProfileView2" }, { "Profile/ReplaysPopup", "ReplaysView" }, { "Profile/ProfileBattlesReplayPopUp", "BattleRepliesPopUpController" },
            { "Rating/Rating", "RatingView" }, { "Rating/RatingSearch", "SearchView" },
            { "Science/SciencePopup", "ScienceViewPopup" }, { "Science/ScienceInfoPopup", "ScienceItemView" },
            { "Shop/BuyItemFromShopPopup", "ShopBuyLotPopup" }, { "Shop/SellToShopPopup", "ShopSellLotPopup" }, { "Shop/ShopItemInfoPopup", "ShopItemInfoPopup" }, { "Shop/ShopView", "ShopView2" },
            { "Starbase/StarbaseEquipmentInfoPopUp", "StarbaseEquipmentInfoPopup" },
            { "Tutorial/AsteroidTutorialPopup", "TutorialPopupView" }, { "Tutorial/BattleTipTutorialPopup", "TutorialPopupView" }, { "Tutorial/DescriptionPopup", "DescriptionPopUp" },
            { "Tutorial/HistoryTutorialPopup", "TutorialPopupView" }, { "Tutorial/IntroduceTutorialPopupNew", "TutorialPopupView" }, { "Tutorial/MainTutorialPopup", "TutorialPopupView" },
        };

        // The ships' prefabs that the battle loads from Resources ("Ships/Battle/Player/TYPE" and its premium "TYPE prem").
        static readonly string[] PlayerShips = { "SCOUT", "FRIGATE", "DESTROYER", "CRUISER", "BATTLESHIP", "TITAN", "ATLANTIS" };

        // Serialized lists of art objects that the scripts read by index: the blank items the art holds
        // (each holding the script named last, where the list's own type is abstract).
        static readonly string[,] ArtLists =
        {
            { "DailyPrizeView", "slotParents", "5", "" }, { "DailyPrizeView", "dayStateLabel", "5", "" }, { "DailyPrizeView", "dayStateBlackout", "5", "" },
            { "DailyPrizeView", "dayStateShineness", "5", "" }, { "DailyPrizeView", "dayStateEmptyCellSprite", "5", "" }, { "DailyPrizeView", "dayStateActivateButtons", "4", "" },
            { "DailyPrizeView", "dayActivateLabel", "4", "" }, { "DailyPrizeView", "dayActivateButton", "4", "" }, { "DailyPrizeView", "multiplierPrices", "2", "" },
            { "DailyPrizeView", "_multiplyButtons", "2", "" }, { "DailyPrizeView", "_multiplyButtonDims", "2", "" }, { "DailyPrizeView", "_multiplyButtonAnimations", "2", "" },
            { "DailyPrizeView", "_blocks", "6", "" }, { "PopupListWithIcons", "_itemsInPopup", "1", "" },
            { "HireLordView", "_lordsPositionsIcons", "7", "" }, { "HireLordView", "_lordsPositionsTypeNames", "7", "" },
            { "WorkersVisualizationSettings", "MaxShownWorkersByQualityLevel", "6", "" },
            { "BattleResourceContainer", "_smallDiamondAsteroidPrefabPool", "1", "PoolItemByName" }, { "ArenaStarbaseView", "Portals", "8", "MeshRenderer" },
            { "DiplomacyRelationsView", "_itemPrefabsBySizes", "2", "" }, { "DiplomacyRelationsView", "_scaleValues", "2", "" }, { "DiplomacyRelationsView", "_unionPositions", "12", "" },
            { "DiplomacyRelationsView", "_pirateRaidPositions", "12", "" }, { "DiplomacyRelationsView", "_espionagePositions", "12", "" }, { "DiplomacyRelationsView", "_agressionPositions", "12", "" },
            { "ReplayTeamView", "_shipViews", "5", "" }, { "ContentSlider", "_contents", "4", "" }, { "OortEntityView", "_lods", "1", "" },
            { "BattleWeaponButtonView", "_colliders", "1", "BoxCollider" }, { "CurrentShipGui", "_weaponSlots", "12", "" }, { "CurrentShipGui", "_tutorialBlinkers", "12", "" }, { "HotkeysBattleView", "_slots", "12", "UILabel" },
            { "MakeSalePopUpObserver", "_listeners", "1", "" }, { "MakeAutoPurchasePopUpObserver", "_listeners", "1", "" },
            { "ShipViewNotBattle", "_slots", "12", "" },
        };

        // Serialized values the art sets where they differ from the script's defaults: script (under a script, or on the popup of that name: "Above/Script"),
        // field (through the art's script or list a field holds: "field.field"), value (an enum by its member's name; "null":
        // none). The daily prize's reels are tables laid out upwards; an avatar's clan badge is a ClanView with its name only;
        // the science info popup shows a science in full.
        static readonly string[,] ArtValues =
        {
            { "DailyPrizeView", "slotParents.direction", "Up" }, { "EventsQuestsView", "_advisorFilterCombobox._useSelectionPopup", "true" },
            { "QuestsTabView", "_pageSize", "5" }, { "AvatarView/ClanView", "_leaderView", "null" }, { "AvatarView/ClanView", "_membersParent", "null" },
            { "QuestView", "QuestsTabViewObject", "null" },
            { "PremiumServiceSwitch", "_serviceName", "UNLIMITED_CHAT_MODE" },
            { "UIButtonMessage", "target", "null" }, { "UISlider", "eventReceiver", "null" }, { "UIInput", "eventReceiver", "null" },
            { "OortFilterObserver", "_key", "filterFlag" }, { "OortFilterObserver", "_listenFlags", "Enemy" }, { "HexInfoObserverBehaviour", "_key", "selectedSector" },
            { "HexInfoObserverBehaviour", "_obsAsteroidDetails._key", "selectedSector.selectedItem.baseInfo" },
            { "RadarSectorItemObserverBehaviour", "_key", "selectedItem" }, { "GeneralObserver", "_key", "currentLord" },
            { "MakeAutoPurchasePopUpObserver/DataButtonObserverBehaviour", "_functionName", "OnMakeAutoPurchaseClick" },
            { "MakeAutoPurchasePopUpObserver/DataButtonObserverBehaviour", "_target", "null" },
            { "QuestNotificationView/TutorialButtonControl", "Id", "1" }, { "QuestView", "_tutorialControl.Id", "10" },
            { "EventsTableObserverBuilder", "DynamicContentPanel", "null" }, { "EventSlotObserverBuilder", "_description", "null" },
            { "ScienceInfoPopup/ScienceItemView", "_shortView", "false" },
        };

        // Serialized fields whose art holds a subclass of the field's type: the script it holds.
        // (with "own": the script on the same object or the nearest above, as the ship's view on the ship, a quest row's list;
        // with "inner": the field's object inside an object of its own, as the arena's invitation count label sits in its badge;
        // with "child SCRIPT": the field's object holds a child with that script, as the selection popup's item holds its icon.)
        static readonly string[,] ArtScripts = { { "StorageView", "_countableItemViewPrefab", "ShopSlotView" }, { "ShipBase", "_view", "own" },
            { "BattleResourceContainer", "defaultExplosionPrefab", "TimeoutPoolItemDestructor" }, { "BattleResourceContainer", "_teleportEffectPrefab", "TimeoutPoolItemDestructor" },
            { "BattleResourceContainer", "_shipIsDestroyEffect", "TimeoutPoolItemDestructor" }, { "BattleResourceContainer", "_shipExplosionMedium", "TimeoutPoolItemDestructor" },
            { "BattleResourceContainer", "_shipExplosionSmall", "TimeoutPoolItemDestructor" }, { "ArenaButtons", "_invitationsCountLabel", "inner" },
            { "QuestView", "QuestsTabViewObject", "own" }, { "GlobalPremiumServicesTabView", "_activatedItemPrefab", "prefab" }, { "BattleGUIView", "_userRowPrefab", "prefab" },
            { "HexInfoObserverBehaviour", "_obsAsteroidDetails", "StarObserverBehaviour" },
            { "RadarSectorItemObserverBehaviour", "_baseInfoGO", "StarObserverBehaviour" }, { "ElementSelectionPopup", "_itemPrefab", "child UISprite" },
            { "MailPopupView", "_contactsParent", "child MailContactsView" } };

        // The art's objects that no field names, with the script each holds: script, object path below it (a field's blank
        // object is moved there), script on it, its key (observers), message to the script's object (a button's
        // function; for a list, the function its items' buttons send with their element; "./" sends it to the item itself).
        // The market's lot tables, the input labels of its popups that show their data, the auction's lots (a lot clicked
        // builds its drop-down), the premium window's tab and switch, the branch icon's button, the repair popup's data button,
        // the quest notification's open button (a tutorial button), a popup list's items (buttons), the receivers of the popup lists,
        // sliders and inputs whose change the art reports, the espionage popups' send buttons, the espionage results' buttons.
        static readonly string[,] ArtObjects =
        {
            { "TradeController", "PurchaseLots", "DataListObserverBehaviour", "CurrentMarket.purchaseLots", "OnMakePurchaseClick" },
            { "TradeController", "SellingLots", "DataListObserverBehaviour", "CurrentMarket.sellingLots", "OnCancelLotClick" },
            { "TradeController", "AutoLots", "DataListObserverBehaviour", "CurrentMarket.autoLots", "OnCancelAutoPurchaseLotClick" },
            { "MakePurchasePopUpObserver", "_input", "LabelObserverBehaviour", "currentQuantity", "" },
            { "MakeSalePopUpObserver", "_listeners0/_quantityInput", "LabelObserverBehaviour", "currentQuantity", "" },
            { "MakeSalePopUpObserver", "_listeners0/_priceInput", "LabelObserverBehaviour", "currentPrice", "" },
            { "MakeAutoPurchasePopUpObserver", "_listeners0", "DataButtonObserverBehaviour", "", "" },
            { "AuctionController", "Lots", "DataListObserverBehaviour", "lots", "./Build" }, { "AuctionController", "Lots/_prefabItem", "AuctionDropDownSlotBuilder", "", "" },
            { "PremiumServicesView", "GlobalServices", "GlobalPremiumServicesTabView", "", "" },
            { "PremiumServicesView", "ChatModeSwitch", "PremiumServiceSwitch", "", "" },
            { "BuildingChooseBranchView", "_iconPrefab", "UIButtonMessage", "", "OnBranchClick" },
            { "StarbaseRepairPopUpObserver", "_repairButton", "DataButtonObserverBehaviour", "", "RepairEquipment" },
            { "EventsQuestsView", "EventsTab", "EventsMainObserverBuilder", "", "" },
            { "QuestNotificationView", "_openButton", "UIButtonMessage", "", "OnOpenPressed" }, { "QuestNotificationView", "_openButton", "TutorialButtonControl", "", "" },
            { "PopupListWithIcons", "_selectedItemView", "UIButtonMessage", "", "OnItemClicked" }, { "PopupListWithIcons", "_itemsInPopup0", "UIButtonMessage", "", "OnItemClicked" },
            { "MailContactsView", "_contactsTypeSelection", "PopupListWithIcons", "", "OnContactTypeComboboxChanged" },
            { "SendMissionWithCaptainsPopup", "_accessibleMissionTypes", "PopupListWithIcons", "", "OnMissionTypeChanged" },
            { "MissionsPopup", "_missionTypeSelection", "PopupListWithIcons", "", "OnFilterChanged" },
            { "GraphicsSettingBehaviour", "_qualityList", "PopupListWithIcons", "", "OnSelectionChange" },
            { "SendMissionWithCyborgsPopup", "_destAsterSelection", "PopupListWithIcons", "", "OnDestChanged" },
            { "SendMissionWithCaptainsPopup", "_destinationCombobox", "PopupListWithIcons", "", "OnDestinationBaseChanged" },
            { "GraphicsSettingBehaviour", "_soundSlider", "UISlider", "", "OnSoundSliderChange" }, { "GraphicsSettingBehaviour", "_musicSlider", "UISlider", "", "OnMusicSliderChange" },
            { "PopUpLordTraining", "_intervalSlider", "UISlider", "", "OnSliderChangedFromGUI" }, { "OortAsteroidUIView", "_plannedManeurDestSpeed", "UISlider", "", "OnPlannedSpeedSliderChanged" },
            { "WeaponTransactionView", "_input", "UIInput", "", "OnCountChangedFromInput" }, { "ShopSellLotPopup", "_countToSell", "UIInput", "", "OnInputSellCount" },
            { "WeaponTransactionView", "_slider", "UISlider", "", "OnCountChangedFromSlider" },
            { "DiplomacyRelationView", "_asteroidSelectionCombobox", "PopupListWithIcons", "", "OnBaseSelectionChanged" },
            { "CurrencySelectionCombobox", "currencyCombobox", "PopupListWithIcons", "", "OnSelectedCurrencyChangedFromGUI" },
            { "ShopView2", "_currencySelection", "CurrencySelectionCombobox", "", "OnCurrencyChangedFromGUI" }, { "ShopBuyLotPopup", "_currencySelection", "CurrencySelectionCombobox", "", "OnCurrencyChanged" },
            { "EventsQuestsView", "_advisorFilterCombobox", "PopupListWithIcons", "", "OnFilterComboboxChanged" },
            { "RatingView", "_filterSelection", "PopupListWithIcons", "", "OnFilterComboboxValueChanged" }, { "RatingView", "_tabSelection", "PopupListWithIcons", "", "OnTabComboboxValueChanged" },
            { "SendMissionWithCaptainsPopup", "_assistanceDuration", "PopupListWithIcons", "", "OnSupportDurationChanged" },
            { "SendMissionWithCaptainsPopup", "_departureCombobox", "PopupListWithIcons", "", "OnSourceBaseChanged" },
            { "SendMissionWithCyborgsPopup", "_sourceAsterSelection", "PopupListWithIcons", "", "OnSourceChanged" },
            { "ShopView2", "_asteroidSelectionCombobox", "PopupListWithIcons", "", "OnAsteroidSelectionChanged" },
            { "StorageView", "_premiumShellSelection", "PopupListWithIcons", "", "OnPremiumOrCommonSelectionChange" },
            { "StorageView", "_shellCategorySelection", "PopupListWithIcons", "", "OnShellCategorySelectionChange" },
            { "StorageView", "_cardTypeSelection", "PopupListWithIcons", "", "OnCardTypeSelectionChanged" }, { "StorageView", "_buffTypeSelection", "PopupListWithIcons", "", "OnBuffsTypeSelectionChanged" },
            { "CardsDraggingView", "_cardTypeSelection", "PopupListWithIcons", "", "OnCardTypeSelectionChanged" }, { "CardsDraggingView", "_buffTypeSelection", "PopupListWithIcons", "", "OnBuffsTypeSelectionChanged" },
            { "InventoryPopup", "_cardTypeSelection", "PopupListWithIcons", "", "OnCardTypeSelectionChanged" }, { "InventoryPopup", "_buffTypeSelection", "PopupListWithIcons", "", "OnBuffsTypeSelectionChanged" },
            { "InventoryPopup", "_ownerSelection", "PopupListWithIcons", "", "OnOwnerTypeSelectionChanged" },
            { "QuestsTabView", "_statusFilterCombobox", "PopupListWithIcons", "", "OnTabComboboxChanged" },
            { "SetUnsetCardPopup", "_contractDurationsFilter", "PopupListWithIcons", "", "OnContractsDurationFilterChanged" },
            { "TradeController", "_productsFilterCombobox", "PopupListWithIcons", "", "OnProductFilterChanged" },
            { "DiplomacyRelationsView", "_filterCombobox", "PopupListWithIcons", "", "OnFilterChanged" },
            { "MissionsPopup", "_missionStatusSelection", "PopupListWithIcons", "", "OnFilterChanged" },
            { "ShopSellLotPopup", "_quantitySlider", "UISlider", "", "OnCountChanged" }, { "SendMissionWithCyborgsPopup", "_slider", "UISlider", "", "OnSliderChanged" },
            { "StorageSellSlot", "CountSlider", "UISlider", "", "OnSliderChange" }, { "PaginationView", "_slider", "UISlider", "", "OnSliderChanged" },
            { "HangarAmmoLoadPanel", "_slider", "UISlider", "", "OnSliderChange" }, { "TritiumToDeuteriumConverter", "_slider", "UISlider", "", "OnTritiumConverterSliderChanged" },
            { "PaginationView", "_currPageInput", "UIInput", "", "OnPageInputChanged" },
            { "SendExplorersPopUpDataBehaviour", "_pilotsInput", "UIInput", "", "OnPilotsInputChanged" },
            { "AsteroidPopup", "_name", "UIInput", "", "OnAsteroidNameChanged" },
            { "TritiumToDeuteriumConverter", "_inputText", "UIInput", "", "OnInputKeyPressed" },
            { "EspionagePopUpBehaviour", "_sendSpiesButton", "DataButtonObserverBehaviour", "", "OnSendSpiesBtnClick" },
            { "SendSpiesPopUpObserver", "_sendSpiesButton", "DataButtonObserverBehaviour", "", "onSendSpiesPopUpClick" },
            { "SendSpiesPopUpObserver", "_teleportSpiesButton", "DataButtonObserverBehaviour", "", "onTeleportSpiesPopUpClick" },
            { "EspionageArrivedPopUpObserver", "_targetButton", "DataButtonObserverBehaviour", "", "onAttackClick" },
            { "EspionageArrivedPopUpObserver", "_pirateRaidButton", "DataButtonObserverBehaviour", "", "onCreatePirateRaidClick" },
            { "EspionageArrivedPopUpObserver", "_inspectBaseButton", "DataButtonObserverBehaviour", "", "onInspectAlienBaseClick" },
        };

        /// <summary>
        /// Every type of the game assembly, set once by Register. Script searches it first, so
        /// nothing may resolve a script name before Register has run.
        /// </summary>
        static Type[] gameTypes;

        // Registers every scene but login (the host's own start places it), every popup prefab and the ships' prefabs.
        public static void Register(Assembly gameAssembly)
        {
            gameTypes = gameAssembly.GetTypes();
            // The engine calls FillArt for each script it adds to a blank object. This is how the
            // ArtLists, ArtScripts, ArtValues and ArtObjects rows reach the components at the
            // moment they are created.
            StandInEngine.Art = FillArt;
            // The engine asks LeftEmpty before filling a field with a blank. A true answer leaves
            // that field null.
            StandInEngine.LeftEmpty = LeftEmpty;
            // Login is skipped because Program registers that scene itself with its own script
            // list. Program adds this table's login objects by calling PlaceLoginScene.
            foreach (var scene in Scenes.Where(s => s.Key != "login"))
            {
                string[] objects = scene.Value;
                // The lambda runs each time the engine loads that scene, so a scene loaded twice
                // gets a fresh set of objects from the same list.
                StandInEngine.RegisterScene(scene.Key, () => PlaceScene(objects));
            }
            // Each popup gets a single prefab stored under both its desktop and its mobile
            // resource path. For example, "General/AlertPopup" yields
            // "UI/Popups/General/AlertPopup" and "MobileUI/Popups/General/AlertPopup", both
            // holding StringAlertPopup. Rows that share a script, such as ConfirmPopup and
            // SelectBoolPopup, still get separate prefabs.
            for (int i = 0; i < Popups.GetLength(0); i++)
                AddPrefab(Popups[i, 1], "UI/Popups/" + Popups[i, 0], "MobileUI/Popups/" + Popups[i, 0]);
            // Seven ship types, each registered in a plain and a premium form, make 14 prefabs.
            // Each holds only ShipBase.
            foreach (string ship in PlayerShips)
            {
                AddPrefab("ShipBase", "Ships/Battle/Player/" + ship);
                // For example, "SCOUT" gives "Ships/Battle/Player/SCOUT prem", which is a
                // different resource from the plain "Ships/Battle/Player/SCOUT".
                AddPrefab("ShipBase", "Ships/Battle/Player/" + ship + " prem");
            }
        }

        /// <summary>
        /// Builds one prefab and registers it under every given path. The prefab's name is the last
        /// segment of the first path. For example, "BattleLobbyView, InviteButtonOnArena" at
        /// "UI/Popups/Arena/BattleLobbyPopup" makes a prefab named "BattleLobbyPopup" holding both
        /// scripts, in the order they are listed.
        /// </summary>
        static void AddPrefab(string scripts, params string[] paths)
        {
            // Trim drops the space after each comma in the table's script lists. A path with no
            // slash gives LastIndexOf −1, so the whole path becomes the name.
            GameObject prefab = StandInEngine.Prefab(paths[0].Substring(paths[0].LastIndexOf('/') + 1), scripts.Split(',').Select(script => Script(script.Trim())).ToArray());
            // The same prefab object goes under every path, so the desktop and mobile paths load
            // identical scripts.
            foreach (string path in paths) StandInEngine.AddResource(path, prefab);
        }

        /// <summary>
        /// Program calls this from its login scene just before placing LoginClient. As a result,
        /// the login table's objects and the NGUI root exist before LoginClient wakes.
        /// </summary>
        public static void PlaceLoginScene() { PlaceScene(Scenes["login"]); }

        /// <summary>
        /// Places a scene's objects in table order and then adds the NGUI root and its camera. The
        /// root comes last, so the scene's own scripts are placed before it.
        /// </summary>
        static void PlaceScene(string[] objects)
        {
            foreach (string entry in objects)
            {
                int colon = entry.IndexOf(':');
                // The name before the colon is passed to Place unchanged, slashes included. For
                // example, "OortController/HexInfo: HexInfoObserverBehaviour" places its script at
                // that path. A plain entry such as "DLC" is used as both the object's name and its
                // script.
                string name = colon < 0 ? entry : entry.Substring(0, colon);
                // For example, "Pushwoosh: PushNotificationsController" puts
                // PushNotificationsController on the object "Pushwoosh". "MainCameraOnBase:
                // Camera, InertialCameraManager, MainCameraOnBase" puts three components on one
                // object, in that order.
                foreach (string script in (colon < 0 ? entry : entry.Substring(colon + 1)).Split(','))
                {
                    Component component = StandInEngine.Place(Script(script.Trim()), name);
                    // Tagging a Camera "MainCamera" lets Camera.main return it, and Program's
                    // mouse handling falls back to Camera.main. Any entry whose text mentions
                    // UICamera is excluded, so the fight scene's "FightGUI/Camera: Camera,
                    // UICamera" stays untagged.
                    if (component is Camera && !entry.Contains("UICamera")) component.gameObject.tag = "MainCamera";
                }
            }
            StandInEngine.Place<UIRoot>("UI Root");
            Camera camera = StandInEngine.Place<Camera>("UI Root/Camera");
            camera.orthographic = true; // NGUI's interface camera
            // With orthographic size 1 the view spans 2 world units vertically, from one unit
            // below the camera's centre to one above. An object 0.5 units above the centre
            // therefore projects three quarters of the way up the screen. This mapping is what
            // Program.Mouse relies on when it turns an object into a screen point.
            camera.orthographicSize = 1f;
            // A negative near plane together with a far plane of 10 keeps anything within 10 units
            // in front of or behind the camera inside its view volume.
            camera.nearClipPlane = -10f;
            camera.farClipPlane = 10f;
            // UICamera sits on the same object as the Camera. Program.Mouse finds it under the
            // root with GetComponentInChildren and uses its cachedCamera to convert positions to
            // screen points.
            StandInEngine.Place<UICamera>("UI Root/Camera");
        }

        // The art of each script the engine adds to a blank object.
        static void FillArt(Component component)
        {
            // Only MonoBehaviours receive art. Engine components such as Camera get no rows
            // applied.
            if (!(component is MonoBehaviour)) return;
            // The rows run in a fixed order: lists, then subclass scripts, then values, then extra
            // objects. Values come after lists so that a dotted path can reach list items. For
            // example, "slotParents.direction" is set on each of DailyPrizeView's 5 slotParents
            // items. Lists match the exact type name only, so the "Above/Script" form does not
            // apply here.
            for (int i = 0; i < ArtLists.GetLength(0); i++)
                if (component.GetType().Name == ArtLists[i, 0])
                    StandInEngine.FillList(component, ArtLists[i, 1], int.Parse(ArtLists[i, 2]), ArtLists[i, 3] == "" ? null : Script(ArtLists[i, 3]));
            // The third column selects the action. "own" takes the script from the object or the
            // nearest one above. "inner" wraps the field's object in a holder. "prefab" swaps the
            // field's blank for a separate prefab. "child X" adds a child holding X. Any other
            // value is a script name the field's blank gets. Rows match the exact type name.
            for (int i = 0; i < ArtScripts.GetLength(0); i++)
                if (component.GetType().Name != ArtScripts[i, 0]) continue;
                else if (ArtScripts[i, 2] == "own") StandInEngine.SetOwnArt(component, ArtScripts[i, 1]);
                else if (ArtScripts[i, 2] == "inner") Nest((Component)Field(component.GetType(), ArtScripts[i, 1]).GetValue(component));
                else if (ArtScripts[i, 2] == "prefab") AsPrefab(component, Field(component.GetType(), ArtScripts[i, 1]));
                else if (ArtScripts[i, 2].StartsWith("child ")) Child(Field(component.GetType(), ArtScripts[i, 1]).GetValue(component), ArtScripts[i, 2].Substring(6));
                else StandInEngine.SetArt(component, ArtScripts[i, 1], Script(ArtScripts[i, 2]));
            // Rows whose value is "null" are skipped here; LeftEmpty applies them instead. For
            // example, "QuestsTabView", "_pageSize", "5" becomes the int 5 through Parse.
            // "HexInfoObserverBehaviour", "_obsAsteroidDetails._key" walks into the nested
            // observer before setting the string.
            for (int i = 0; i < ArtValues.GetLength(0); i++)
                if (Is(component, ArtValues[i, 0]) && ArtValues[i, 2] != "null") SetValue(component, ArtValues[i, 1].Split('.'), 0, ArtValues[i, 2]);
            // Extra objects come last, so the Find inside AddObject can see objects that the
            // earlier list and script steps placed. Matching uses Is, so "Above/Script" rows apply
            // here.
            for (int i = 0; i < ArtObjects.GetLength(0); i++)
                if (Is(component, ArtObjects[i, 0])) AddObject(component, ArtObjects[i, 1], Script(ArtObjects[i, 2]), ArtObjects[i, 3], ArtObjects[i, 4]);
        }

        /// <summary>
        /// Wires one ArtObjects row. It moves the field's blank object to the named path, finds the
        /// object there, gives an observer its key, and connects a button message. If the path is
        /// not found, nothing happens.
        /// </summary>
        static void AddObject(Component owner, string path, Type script, string key, string message)
        {
            int slash = path.LastIndexOf('/');
            // Only the last path segment names a field. For "_listeners0/_quantityInput" the field
            // is "_quantityInput" and the parent path is "_listeners0". For a path with no slash,
            // LastIndexOf gives −1 and the whole path is the field name.
            FieldInfo field = Field(owner.GetType(), path.Substring(slash + 1));
            var blank = field == null ? null : field.GetValue(owner) as Component;
            // The blank is moved only when the path has a parent part. Passing false to SetParent
            // keeps the blank's local position, rotation and scale under the new parent.
            if (blank != null && slash > 0) blank.transform.SetParent(owner.transform.Find(path.Substring(0, slash)), false);
            Transform place = owner.transform.Find(path); // a prefab's blank art: made where missing
            if (place == null) return;
            // The row's script is looked up on the found object rather than added here.
            Component art = place.gameObject.GetComponent(script);
            // Every observer gets the row's key, even an empty one. For example, TradeController's
            // "PurchaseLots" list gets "CurrentMarket.purchaseLots", and
            // MakeAutoPurchasePopUpObserver's "_listeners0" gets "".
            if (art is BaseObserverBehaviour) SetField(art, "_key", key);
            // For a data list with a message, the message is wired to the list's item template
            // rather than to the list. That template's DataButtonObserverBehaviour is what sends
            // an item's element.
            if (art is DataListObserverBehaviour && message != "")
            {
                // the list's item: a template in the art's hierarchy whose button sends its element to the owner
                var item = (GameObject)Field(art.GetType(), "_prefabItem").GetValue(art);
                item.SetActive(false);
                // A "./" prefix sends the message to the item itself, with the prefix removed. For
                // example, AuctionController's "./Build" makes each lot call Build on its own
                // object. Without the prefix, as in "OnMakePurchaseClick", the message goes to the
                // owner's object, here the TradeController.
                AddButton(item.GetComponent(typeof(DataButtonObserverBehaviour)), message.StartsWith("./") ? item : owner.gameObject, message.Replace("./", ""));
            }
            else if (message != "") AddButton(art, owner.gameObject, message);
        }

        /// <summary>
        /// Picks the first receiver field name that the button's type, or one of its base types,
        /// declares, and sets it to the target; it does the same for the function name. If the type
        /// has none of the listed names, First throws InvalidOperationException.
        /// </summary>
        static void AddButton(Component button, GameObject target, string message)
        {
            // an NGUI button's, slider's or input's receiver, a currency list's, a popup list's, a data button's
            SetField(button, new[] { "target", "eventReceiver", "_eventReceiver", "_target" }.First(name => Field(button.GetType(), name) != null), target);
            SetField(button, new[] { "functionName", "eventReceiverFunctionName", "_functionName" }.First(name => Field(button.GetType(), name) != null), message);
        }

        // A field the art holds as a prefab of its own (not a child of the script's object).
        static void AsPrefab(Component owner, FieldInfo field)
        {
            // The blank child that the engine made for this field is made inactive. The field is
            // then pointed at a new prefab named after the field, which holds the field's own
            // type. For example, BattleGUIView's _userRowPrefab ends up referring to a prefab
            // called "_userRowPrefab".
            var blank = (Component)field.GetValue(owner);
            blank.gameObject.SetActive(false);
            field.SetValue(owner, StandInEngine.Prefab(field.Name, field.FieldType).GetComponent(field.FieldType));
        }

        /// <summary>
        /// The field must exist on the object's type or one of its bases. Otherwise Field returns
        /// null and SetValue cannot be called on it.
        /// </summary>
        static void SetField(object target, string name, object value) { Field(target.GetType(), name).SetValue(target, value); }

        // The fields the art leaves empty, which the engine doesn't fill with blanks.
        static bool LeftEmpty(Component component, string field)
        {
            // True only for a row whose value is "null" and whose field column equals the asked
            // field exactly. For example, any UIButtonMessage's "target" stays null here, and
            // AddButton may set it later. A dotted field column never equals a single field name,
            // so such rows never match.
            for (int i = 0; i < ArtValues.GetLength(0); i++)
                if (ArtValues[i, 1] == field && ArtValues[i, 2] == "null" && Is(component, ArtValues[i, 0])) return true;
            return false;
        }

        static bool Is(Component component, string script)
        {
            string[] names = script.Split('/');
            // A plain "Script" matches by type name alone. "Above/Script" also requires the
            // component's object to be named Above, or its parent to hold a component named Above.
            // For example, "ScienceInfoPopup/ScienceItemView" matches on the prefab that AddPrefab
            // named "ScienceInfoPopup". Only the first and last segments are checked.
            return component.GetType().Name == names.Last() && (names.Length == 1 || component.name == names[0] || component.transform.parent != null && component.transform.parent.GetComponent(names[0]) != null);
        }

        static void SetValue(object art, string[] path, int step, string value)
        {
            // A list applies the same step to each element. This is how "slotParents.direction"
            // reaches all 5 DailyPrizeView reels.
            if (art is System.Collections.IList)
            {
                foreach (object item in (System.Collections.IList)art) SetValue(item, path, step, value);
                return;
            }
            FieldInfo field = art == null ? null : Field(art.GetType(), path[step]);
            // A null object or a field that does not exist ends the walk without an error, so a
            // row naming an absent field does nothing.
            if (field == null) return;
            // Intermediate steps read the current field's value and go one level deeper. Only the
            // last step writes. Only the path is split on dots, so a value such as
            // "selectedSector.selectedItem.baseInfo" stays whole.
            if (step < path.Length - 1) SetValue(field.GetValue(art), path, step + 1, value);
            else if (field.FieldType.IsArray) // a list of values: "A+B"
            {
                // The whole array is replaced. For an int[] field, "1+2" becomes a new two-element
                // array {1, 2}, and a value with no "+" makes a one-element array.
                string[] items = value.Split('+');
                Array array = Array.CreateInstance(field.FieldType.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(Parse(items[i], field.FieldType.GetElementType()), i);
                field.SetValue(art, array);
            }
            else field.SetValue(art, Parse(value, field.FieldType));
        }

        static object Parse(string value, Type type)
        {
            // Enums are parsed by member name, so "Up" or "Enemy" must match a member's spelling,
            // or Enum.Parse throws. Other values go through Convert.ChangeType: "true" becomes the
            // bool true, "5" becomes the int 5, and a string field receives the text unchanged.
            return type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Puts a new holder, named after the object plus "Parent", between the object and its old
        /// parent. The object ends up one level deeper under the same parent. Passing false keeps
        /// both local transforms as they were.
        /// </summary>
        static void Nest(Component art)
        {
            var holder = new GameObject(art.name + "Parent");
            holder.transform.SetParent(art.transform.parent, false);
            art.transform.SetParent(holder.transform, false);
        }

        static void Child(object art, string script)
        {
            // Accepts a field holding either a GameObject or a Component, and attaches the child
            // to that object.
            GameObject holder = art as GameObject ?? ((Component)art).gameObject;
            // The child is a new prefab named after the script, holding that script. For example,
            // ElementSelectionPopup's _itemPrefab gets a child "UISprite" with a UISprite.
            StandInEngine.Prefab(script, Script(script)).transform.SetParent(holder.transform, false);
        }

        static FieldInfo Field(Type type, string name)
        {
            FieldInfo field = null;
            // GetField with NonPublic does not return private fields declared in a base class, so
            // the loop climbs BaseType until a match appears. The most derived declaration wins.
            // The result is null when no type in the chain has the name.
            for (; field == null && type != null; type = type.BaseType) field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); // a base script's own fields too
            return field;
        }

        static Type Script(string name)
        {
            // The game assembly's component types come first, matched by simple name; the first
            // match is taken if two namespaces share a name. Next comes "UnityEngine." plus the
            // name in Camera's assembly, as for "Camera". Last comes the bare name in UICamera's
            // assembly.
            Type type = gameTypes.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t))
                ?? typeof(Camera).Assembly.GetType("UnityEngine." + name) ?? typeof(UICamera).Assembly.GetType(name);
            // An unknown name throws at once and names the script, so a misspelt table row fails
            // when Register or the scene load reaches it.
            if (type == null) throw new ArgumentException("No script " + name);
            return type;
        }
    }
}
