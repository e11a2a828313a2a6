/*
 * Collects client-side display and timing settings from one config record. These include the time
 * zone shift, freeze logging, battle start delays, daily bonus animation, premium service
 * requirements, player caps per battle type, special message roles, support durations, FPS quality
 * thresholds, preset icons, fractions, clans, chat languages and replay size caps. The constructor
 * sets the static Instance first and then reads each section, mostly falling back to a built-in
 * default when a key or section is missing; private Parse methods handle the larger sections at
 * the end. Lookup methods answer queries from the parsed dictionaries and lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using AstroLords.Domain;
using Astrolords.Datatypes;
using UnityEngine;

public class ConfigGeneralVisualization : BaseDataConfigInfo
{
    /// <summary>
    /// These field initializers are the values kept when the matching config keys are absent.
    /// </summary>
    public int secondWithoutSynch = 8;
    public int MaxMessagesCount = 50;

    /// <summary>
    /// Stays null when the config has no specialMessages section.
    /// </summary>
    public SpecialMessages SpecialMessage;
    /// <summary>
    /// The DailyBonus fields are assigned only when the DailyBonus section exists; otherwise they
    /// keep their default values and the highlight list is null.
    /// </summary>
    public readonly int DailyBonusRotationSpeed;
    public readonly bool DailyBonusMultipliersSceme1Or2;
    public readonly float DailyBonusMultipliersSceme1AnimationDuration;
    public readonly List<float> DailyBonusMultipliersHighlightDurations;
    public readonly float DailyBonusRewardEffectDuration;
    public readonly bool BonusBattleTypeIsWithAliens;
    public readonly float WeaponNotLoadedWarningPercent;
    public ReadonlyList<long> SupportDurations;
    /// <summary>
    /// Null when DailyBonus is absent; GetMaxDailyBonusMultiplyings handles that case.
    /// </summary>
    private List<int> _maxDailyBonusMultiplyings;

    public static ConfigGeneralVisualization Instance
    {
        get;
        private set;
    }
    public int MaxDownloadedPics
    {
        get;
        private set;
    }

    public long BattleCommandsDelay
    {
        get;
        private set;
    }

    public int QuestPortalRadius
    {
        get;
        private set;
    }

    /// <summary>
    /// The square of QuestPortalRadius, computed once in the constructor; the default radius of 95
    /// gives 9025.
    /// </summary>
    public int QuestPortalRadiusSqr
    {
        get;
        private set;
    }

    public bool ChatLangFilterEnabled
    {
        get;
        private set;
    }
    
    public ReadonlyList<String> ChatShownLanguages
    {
        get;
        private set;
    }

    public int MaxBattlesWithTrajectories
    {
        get;
        private set;
    }


    public float BattleWaitingOtherPlayersMaxDuration
    {
        get;
        private set;
    }


    /// <summary>
    /// ChatShownLanguages is assigned over an empty list before anything is read, so it is set even
    /// when the Chat section is missing; languages are then added to that same shownLangs list. If
    /// the section exists but has no LangFilterEnabled key, ChatLangFilterEnabled stays false.
    /// </summary>
    private void ParseChat(Astrolords.Datatypes.CommandData data)
    {
        List<String> shownLangs = new List<string>();
        ChatShownLanguages = new ReadonlyList<string>(shownLangs);

        CommandData chatData = data.GetCommandDataOrNull("Chat");
        if (chatData == null)
        {
            ChatLangFilterEnabled = false;
            return;
        }

        if (chatData.ContainsKey("LangFilterEnabled"))
        {
            ChatLangFilterEnabled = chatData.GetBool("LangFilterEnabled");
        }

        if (chatData.ContainsKey("ShownLanguages"))
        {
            ArrayList langs = chatData.GetArray("ShownLanguages");
            foreach (String lang in langs)
            {
                shownLangs.Add(lang);
            }
        }


    }
    public float TimeShiftInHours
    {
        get;
        private set;
    }
    /// <summary>
    /// Converts hours to milliseconds, cutting to whole minutes before the multiplication. For
    /// example, 2.5 hours gives 150 minutes, or 9000000 ms, while 0.01 hours gives (long)0.6 = 0.
    /// </summary>
    public long TimeShiftInMilliseconds
    {
        get { return (long) (TimeShiftInHours*60)*60*1000; }
    }


    public bool LogFreezes
    {
        get;
        private set;
    }


    public long FreezeTreshold
    {
        get;
        private set;
    }


    public float StartImmediatlyWithAliensDelayInSeconds = 5.0f;
    public float StartImmediatlyWithLordsDelayInSeconds = 10.0f;

    /// <summary>
    /// Returns the aliens delay or the lords delay, which are 5 and 10 seconds unless the config
    /// overrides them.
    /// </summary>
    public float GetStartImmediatelyDelayInSeconds(bool vsAliens)
    {
        return vsAliens ? StartImmediatlyWithAliensDelayInSeconds : StartImmediatlyWithLordsDelayInSeconds;
    }

    /// <summary>
    /// Returns null for a service name that PremiumServices did not contain.
    /// </summary>
    public PreiumServiceVisualizationConfig GetPremiumService(string serviceName)
    {
        if (_premiumServices.ContainsKey(serviceName))
        {
            return _premiumServices[serviceName];
        }

        return null;
    }
    

    public ConfigGeneralVisualization(CommandData data) : base(data)
    {
        Instance = this;

        // TimeZone is read as an offset in hours, and the default is 2.
        if (data.ContainsKey("TimeZone"))
        {
            TimeShiftInHours = data.GetFloat("TimeZone");
        }
        else
        {
            TimeShiftInHours = 2;
        }

        if (data.ContainsKey("SecondWithoutSynch"))
        {
            secondWithoutSynch = data.GetInt("SecondWithoutSynch");
        }

        if (data.ContainsKey("maxMessagesCount"))
        {
            MaxMessagesCount = data.GetInt("maxMessagesCount");
        }

        // Freeze logging is on by default, with a threshold of 1500.
        if (data.ContainsKey("LogFreezes"))
        {
            LogFreezes = data.GetBool("LogFreezes");
        }
        else
        {
            LogFreezes = true;
        }

        if (data.ContainsKey("FreezeTreshold"))
        {
            FreezeTreshold = data.GetLong("FreezeTreshold");
        }
        else
        {
            FreezeTreshold = 1500;
        }

        if (data.ContainsKey("StartImmediatlyWithAliensDelayInSeconds"))
        {
            StartImmediatlyWithAliensDelayInSeconds = data.GetFloat("StartImmediatlyWithAliensDelayInSeconds");
        }
        if (data.ContainsKey("StartImmediatlyWithLordsDelayInSeconds"))
        {
            StartImmediatlyWithLordsDelayInSeconds = data.GetFloat("StartImmediatlyWithLordsDelayInSeconds");
        }


        // Inside this section, only MaxCounts is read with a null default; the other keys use the
        // plain getters.
        if (data.ContainsKey("DailyBonus"))
        {
            CommandData dailyData = data.GetCommandData("DailyBonus");
            DailyBonusRotationSpeed = dailyData.GetInt("RotationSpeed");
            CommandData multipliersData = dailyData.GetCommandData("Multipliers");
            DailyBonusMultipliersSceme1Or2 = multipliersData.GetBool("Sceme1Or2");
            DailyBonusMultipliersSceme1AnimationDuration = multipliersData.GetFloat("Sceme1AnimationDuration");
            DailyBonusMultipliersHighlightDurations = new List<float>();

            ArrayList highlightDurations = multipliersData.GetArray("BlockHighlightDurations");
            foreach (var item in highlightDurations)
            {
                // Convert.ToSingle accepts any numeric element. MaxCounts below uses a direct
                // (int) unbox instead, which throws InvalidCastException for elements that are not
                // boxed ints, such as a long or a double.
                DailyBonusMultipliersHighlightDurations.Add(Convert.ToSingle(item));
            }
            
            DailyBonusRewardEffectDuration = multipliersData.GetFloat("DailyBonusRewardEffectDuration");
            _maxDailyBonusMultiplyings = new List<int>();
            ArrayList maxCounts = multipliersData.GetArray("MaxCounts", null);
            if (maxCounts != null)
            {
                foreach (var item in maxCounts)
                {
                    _maxDailyBonusMultiplyings.Add((int)item);
                }
            }
        }
        // The dictionary is created even when PremiumServices is missing, so GetPremiumService can
        // always look up names in it.
        _premiumServices = new Dictionary<string, PreiumServiceVisualizationConfig>();

        if (data.ContainsKey("PremiumServices"))
        {
            CommandData prServicesData = data.GetCommandData("PremiumServices");
            foreach (String prSrviceName in prServicesData.GetKeys())
            {
                _premiumServices.Add(prSrviceName, new PreiumServiceVisualizationConfig(prServicesData.GetCommandData(prSrviceName)));
            }
        }

        if (data.ContainsKey("BonusBattleTypeIsWithAliens"))
        {
            BonusBattleTypeIsWithAliens = data.GetBool("BonusBattleTypeIsWithAliens");
        }
        else
        {
            BonusBattleTypeIsWithAliens = false;
        }

        // Each battle type cap is read only when its key is present; a missing one stays 0.
        if (data.ContainsKey("MaxPlayersForBattle"))
        {
            CommandData cd  = data.GetCommandData("MaxPlayersForBattle");
            if (cd.ContainsKey("BF_CREDITS"))
            {
                MaxPlayersBossFightCredits = cd.GetInt("BF_CREDITS");
            }
            if (cd.ContainsKey("BF_TRITIUM"))
            {
                MaxPlayersBossFightTritium = cd.GetInt("BF_TRITIUM");
            }
            if (cd.ContainsKey("ALIENS_CREDITS"))
            {
                MaxPlayersAliensCredits = cd.GetInt("ALIENS_CREDITS");
            }
            if (cd.ContainsKey("ALIENS_TRITIUM"))
            {
                MaxPlayersAliensTritium = cd.GetInt("ALIENS_TRITIUM");
            }
        }

        if (data.ContainsKey("specialMessages"))
        {
            SpecialMessage = new SpecialMessages(data.GetCommandData("specialMessages"));
        }
        // SupportDurations is assigned over the durations list before anything is read; entries
        // are added to that same list afterwards.
        List<long> durations = new List<long>();
        SupportDurations = new ReadonlyList<long>(durations);

        CommandData missionsData = data.GetCommandDataOrNull("Missions");
        if (missionsData != null)
        {
            ArrayList durationsCol = missionsData.GetArray("SupportDurations", null);
            if (durationsCol != null)
            {
                foreach (var item in durationsCol)
                {
                    long dur = Convert.ToInt64(item);
                    durations.Add(dur);
                }
            }
        }

        // The three built-in durations are used when Missions is missing, has no SupportDurations
        // array, or lists nothing.
        if (durations.Count == 0)
        {
            durations.Add(3600000);
            durations.Add(14400000);
            durations.Add(86400000);
        }

        BattleCommandsDelay = data.GetLong("BattleCommandsDelay", 300); 
        QuestPortalRadius = data.GetInt("QuestPortalRadius", 95);
        QuestPortalRadiusSqr = QuestPortalRadius*QuestPortalRadius;
        BattleCommandsDelay = data.GetLong("BattleCommandsDelay", 300);
        MaxBattlesWithTrajectories = data.GetInt("MaxBattlesWithTrajectories", 10);
        // The wait duration is read with GetInt and then widened to float.
        BattleWaitingOtherPlayersMaxDuration = data.GetInt("BattleWaitingOtherPlayersMaxDuration", 20);
        WeaponNotLoadedWarningPercent = data.GetFloat("WeaponNotLoadedWarningPercent", 0.3f);
        // This writes a static field, so each construction changes what the static
        // WaitingCommandResponse returns. It is 30000 before any construction and 35000 after a
        // construction where the key is absent.
        _waitingCommandResponse = data.GetLong("WaitingCommandResponse", 35000);
        MarketUpdateInterval = data.GetLong("MarketUpdateInterval", 30000);

        // The picture cap depends on QualityResourcesController.LowOnMemory at construction time:
        // "MaxDownloadedPics" (default 40) normally, or "MaxDownloadedPicsLowMemory" (default 10)
        // when memory is low.
        if (!QualityResourcesController.LowOnMemory)
        {
            MaxDownloadedPics = data.GetInt("MaxDownloadedPics", 40);
        }
        else
        {
            MaxDownloadedPics = data.GetInt("MaxDownloadedPicsLowMemory", 10);
        }


        // The section parsers run last, and each reads its own sub-record of data.
        InitQualityLevelFromFPS(data);
        ParsePresetVisualizations(data);
        ParseFractions(data);
        ParseClans(data);
        ParseChat(data);
        ParseReplaySizes(data);

    }

    private static long _waitingCommandResponse = 30000;


    public class PreiumServiceVisualizationConfig
    {
        /// <summary>
        /// Null when the service data has no RequiredScience entry.
        /// </summary>
        public readonly ScienceInfo RequiredScience;

        public PreiumServiceVisualizationConfig(Astrolords.Datatypes.CommandData data)
        {
            if (data.ContainsKey("RequiredScience") && data.ContainsKey("RequiredScience"))
            {
                Astrolords.Datatypes.CommandData sciData = data.GetCommandData("RequiredScience"); 
                RequiredScience = new ScienceInfo(sciData);
            }
        }
    }

    /// <summary>
    /// Member names are used as the section keys inside specialMessages.
    /// </summary>
    public enum SpecMessagesType
    {
        InformMessages,

    }

    public class SpecialMessages
    {

        Dictionary<SpecMessagesType, SpecialMessageProperty> SpecMessagesDictionary;


        public SpecialMessages(CommandData data)
        {
            SpecMessagesDictionary = new Dictionary<SpecMessagesType, SpecialMessageProperty>();
            foreach (SpecMessagesType type in Enum.GetValues(typeof(SpecMessagesType)))
            {
                if (data.ContainsKey(type.ToString()))
                {
                    SpecMessagesDictionary.Add(type, new SpecialMessageProperty(data.GetCommandData(type.ToString())));
                }
            }


        }

        /// <summary>
        /// Returns false when the message type had no section; otherwise it returns whether the
        /// role is in that type's allowed list.
        /// </summary>
        public bool CheckSpecMessageRoleForType(ClientRoleType roleType, SpecMessagesType mesType)
        {
            if (SpecMessagesDictionary.ContainsKey(mesType))
            {
                return SpecMessagesDictionary[mesType].CheckRoleForThisSpecMessage(roleType);
            }

            return false;

        }

    }

    public class SpecialMessageProperty
    {
        private List<ClientRoleType> _roles;

        public SpecialMessageProperty(CommandData data)
        {
            ArrayList array = data.GetArray("allowedRoles");
            _roles = new List<ClientRoleType>();
            // Each role name must exactly match a ClientRoleType member, or Enum.Parse throws.
            foreach (string roleName in array)
            {
                ClientRoleType roleType = (ClientRoleType)Enum.Parse(typeof(ClientRoleType), roleName);
                _roles.Add(roleType);
            }


        }

        public bool CheckRoleForThisSpecMessage(ClientRoleType type)
        {
            if (_roles.Contains(type))
            {
                return true;
            }

            return false;
        }

    }


    /// <summary>
    /// A boss battle picks between the BF_ values and any other battle picks between the ALIENS_
    /// values, and the tritium flag chooses the TRITIUM entry. For example, (true, false) returns
    /// the BF_CREDITS cap. Caps that were never configured return 0.
    /// </summary>
    public int GetMaxPlayersInBattle(bool isBossBattle, bool isTritiumBattle)
    {
        if (isBossBattle)
        {
            if (isTritiumBattle)
            {
                return MaxPlayersBossFightTritium;
            }
            else
            {
                return MaxPlayersBossFightCredits;
            }
        }
        else
        {
            if (isTritiumBattle)
            {
                return MaxPlayersAliensTritium;
            }
            else
            {
                return MaxPlayersAliensCredits;
            }
        }
    }


    public float SmallFPSTreshold
    {
        get;
        private set;
    }

    public float SmallFPSDuration
    {
        get;
        private set;
    }

    public float BigFPSTreshold
    {
        get;
        private set;
    }

    public float BigFPSDuration
    {
        get;
        private set;
    }

    /// <summary>
    /// The parameter is replaced by the QualityLevelFromFPS sub-record. When that section is
    /// missing, the small threshold becomes -1 and the big threshold and both durations become
    /// float.MaxValue.
    /// </summary>
    private void InitQualityLevelFromFPS(Astrolords.Datatypes.CommandData data)
    {
        data = data.GetCommandDataOrNull("QualityLevelFromFPS");
        if (data == null)
        {
            SmallFPSTreshold = -1;
            BigFPSTreshold = float.MaxValue;
            SmallFPSDuration = float.MaxValue;
            BigFPSDuration = float.MaxValue;
            return;
        }

        SmallFPSTreshold = data.GetFloat("SmallFPSTreshold");
        SmallFPSDuration = data.GetFloat("SmallFPSDuration");
        BigFPSTreshold = data.GetFloat("BigFPSTreshold");
        BigFPSDuration = data.GetFloat("BigFPSDuration");
        
    }

    private Dictionary<String, PreiumServiceVisualizationConfig> _premiumServices;
    private int MaxPlayersBossFightTritium;
    private int MaxPlayersBossFightCredits;
    private int MaxPlayersAliensTritium;
    private int MaxPlayersAliensCredits;

    private Dictionary<String, String> PresetBattleIcons;

    private void ParsePresetVisualizations(Astrolords.Datatypes.CommandData data)
    {
        // Only presets that have an ArenaIcon are stored, and the dictionary exists even when
        // BattlePresets is missing.
        PresetBattleIcons = new Dictionary<string, string>();

        CommandData bpData = data.GetCommandDataOrNull("BattlePresets");
        if (bpData == null)
        {
            return;
        }

        foreach (String presetName in bpData.GetKeys())
        {
            CommandData presetData = bpData.GetCommandData(presetName);
            if (presetData.ContainsKey("ArenaIcon"))
            {
                PresetBattleIcons.Add(presetName, presetData.GetString("ArenaIcon"));
            }
        }
    }

    /// <summary>
    /// Reads the dictionary through Instance, not through this object, and returns "quest_icon" for
    /// presets that have no stored icon.
    /// </summary>
    public string GetQuestBattleIco(String presetName)
    {
        if (ConfigGeneralVisualization.Instance.PresetBattleIcons.ContainsKey(presetName))
        {
            return ConfigGeneralVisualization.Instance.PresetBattleIcons[presetName];
        }

        return "quest_icon";         
    }

    public bool FractionsUnderDevelopment
    {
        get;
        private set;
    }

    public Dictionary<String, String> FractionIcons;

    /// <summary>
    /// FractionsUnderDevelopment is true, and FractionIcons is left empty, when the section is
    /// missing or when it sets UnderDevelopment. Otherwise the icons come from a nested "Fractions"
    /// record, one icon per fraction key.
    /// </summary>
    private  void ParseFractions(Astrolords.Datatypes.CommandData data)
    {
        FractionIcons = new Dictionary<string, string>();
        CommandData fractionsData = data.GetCommandDataOrNull("Fractions");
        
        if (fractionsData == null)
        {
            FractionsUnderDevelopment = true;
            return;
        }

        FractionsUnderDevelopment = false;

        if (fractionsData.ContainsKey("UnderDevelopment") && fractionsData.GetBool("UnderDevelopment"))
        {
            FractionsUnderDevelopment = true;
            return;
        }


        fractionsData = fractionsData.GetCommandData("Fractions");
        foreach (String fractionName in fractionsData.GetKeys())
        {
            CommandData fType = fractionsData.GetCommandData(fractionName);
            string fIcon = fType.GetString("icon");
            FractionIcons.Add(fractionName, fIcon);
        }
        
    }

    public bool ClansUnderDevelopment
    {
        get;
        private set;
    }

    /// <summary>
    /// A missing Clans section means under development. A section without the UnderDevelopment key
    /// leaves the property false.
    /// </summary>
    private void ParseClans(Astrolords.Datatypes.CommandData data)
    {
        CommandData clansData = data.GetCommandDataOrNull("Clans");
        if (clansData == null)
        {
            ClansUnderDevelopment = true;
            return;
        }
        if (clansData.ContainsKey("UnderDevelopment"))
        {
            ClansUnderDevelopment = clansData.GetBool("UnderDevelopment");
        }
    }
    public long MaxMobileReplayLowQuality
    {
        get;
        private set;
    }
    public long MaxMobileReplayHighQuality
    {
        get;
        private set;
    }
    public long MaxMobileReplayLowOnMemory
    {
        get;
        private set;
    }
    /// <summary>
    /// long.MaxValue is used both when Replays is missing and for each key absent inside it.
    /// </summary>
    private void ParseReplaySizes(Astrolords.Datatypes.CommandData data)
    {
        CommandData replaysData = data.GetCommandDataOrNull("Replays");
        if (replaysData == null)
        {
            MaxMobileReplayLowQuality = long.MaxValue;
            MaxMobileReplayHighQuality = long.MaxValue;
            MaxMobileReplayLowOnMemory = long.MaxValue;
            return;
        }
        MaxMobileReplayLowQuality = replaysData.GetLong("MaxMobileReplayLowQuality", long.MaxValue);
        MaxMobileReplayHighQuality = replaysData.GetLong("MaxMobileReplayHighQuality", long.MaxValue);
        MaxMobileReplayLowOnMemory = replaysData.GetLong("MaxMobileReplayLowOnMemory", long.MaxValue);
    }


    /// <summary>
    /// Returns an empty string for every preset.
    /// </summary>
    public static string GetBattleDecorationByPreset(string preset)
    {
        return string.Empty;
    }

    public static long WaitingCommandResponse
    {
        get { return _waitingCommandResponse; }
    }


    public  long MarketUpdateInterval
    {
        get;
        private set;
    }

    /// <summary>
    /// Returns int.MaxValue when no MaxCounts were configured or ind is past the end. With
    /// MaxCounts [3, 5], ind 1 gives 5 and ind 2 gives int.MaxValue; a negative ind reaches the
    /// indexer and throws.
    /// </summary>
    public int GetMaxDailyBonusMultiplyings(int ind)
    {
        if (_maxDailyBonusMultiplyings == null || _maxDailyBonusMultiplyings.Count <= ind)
        {
            return int.MaxValue;
        }
        return _maxDailyBonusMultiplyings[ind];
    }
}
