/*
 * BattleConfig holds the battle settings the server sends, in one shared instance that is created
 * on first use. Deserialize reads scene size, gravity, energy restore speed, respawn wait, AI
 * timeout and the per-weapon table from one CommandData. It syncs the clock first and notifies the
 * GUI, minimap and camera last. Weapon entries are stored by the integer value of their EntityType
 * and are looked up the same way, with null for types not sent.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Battle;
using Astrolords.Datatypes;
using UnityEngine;


namespace Battle
{
    public class BattleConfig
    {
        static BattleConfig _instance;

        public static BattleConfig Instance
        {
            get
            {
                // The first access creates the object; every later access returns that same
                // object.
                return _instance ?? (_instance = new BattleConfig());
            }
        }

        public int SceneWidth = 3000;
        public int SceneHeight = 900;
        public int WaitingForRespawnTime = 15;
        public float GravityX { get; private set; }
        public float GravityY { get; private set; }
        public long AITimeout { get; private set; }
        public int EnergyRestoreSpeed;

        Dictionary<int, WeaponBattleConfig> _weaponsConfigs = new Dictionary<int, WeaponBattleConfig>();

        public Vector2 Gravity
        {
            get
            {
                // Reads the singleton's values rather than this object's, so any BattleConfig
                // returns the shared gravity.
                return new Vector2(Instance.GravityX, Instance.GravityY);
            }
        }

        public void Deserialize(CommandData data)
        {
            if (data.ContainsKey("serverBattleTime"))
            {
                // The server clock is synced before any field is read, and the sync is skipped
                // with only an error log when the key is absent.
                AppGlobalVariables.SyncWithServerTime(data.GetLong("serverBattleTime"));
            }
            else
            {
                Debug.LogError("serverBattleTime in GetBattleConfig not found");
            }

            // Clearing first means weapons missing from the new data do not linger from an earlier
            // battle; if "weapons" is absent the table stays empty.
            _weaponsConfigs.Clear();

            // Unlike the keys below, the scene size is read without a ContainsKey check.
            SceneHeight = data.GetInt("SCENE_HEIGHT");
            SceneWidth = data.GetInt("SCENE_WIDTH");

            // Each gravity component keeps its previous value when its key is absent, starting
            // from 0.
            if (data.ContainsKey("gravityX"))
            {
                GravityX = data.GetFloat("gravityX");
            }

            if (data.ContainsKey("gravityY"))
            {
                GravityY = data.GetFloat("gravityY");
            }
            
            if (data.ContainsKey("ENERGY_RESTORE_SPEED"))
            {
                EnergyRestoreSpeed = data.GetInt("ENERGY_RESTORE_SPEED");
            }
            else
            {
                // Energy speed is reset to 0 when absent, unlike gravity, which keeps its old
                // value.
                EnergyRestoreSpeed = 0;
            }

            if (data.ContainsKey("weapons"))
            {
                DeserializeWeapons(data.GetArray("weapons"));
            }

            if (data.ContainsKey("waitingForRespawnTime"))
            {
                WaitingForRespawnTime = data.GetInt("waitingForRespawnTime");
                // Integer division: 15500 becomes 15. Without the key, the previous value stays,
                // starting at 15.
                WaitingForRespawnTime /= 1000;
            }

            if (data.ContainsKey("aiTimeout"))
            {
                AITimeout = data.GetLong("aiTimeout");
            }
            else
            {
                // BattleClient's heartbeat fires 3000 before this limit, so the 30000 default
                // gives 27000.
                AITimeout = 30000;
            }

            // These calls run after every field is set, so the listeners see the new values.
            BattleGUIView.Instance.OnBattleConfigReceived();
            MiniMapController.Init();
            BattleCameraController.Instance.InitCameraZoom();
        }

        public void DeserializeWeapons(ArrayList weaponsDataArray)
        {
            foreach (CommandData data in weaponsDataArray)
            {
                WeaponBattleConfig res = new WeaponBattleConfig(data);
                // A type that appears twice keeps the later entry.
                _weaponsConfigs[(int)res.WeaponType] = res;
            }
        }

        public WeaponBattleConfig GetWeaponBattleConfig(EntityType inType)
        {
            WeaponBattleConfig res;
            _weaponsConfigs.TryGetValue((int)inType, out res);
            // TryGetValue leaves res null for an unconfigured type, so callers get null, not an
            // exception.
            return res;
        }
    }

    /// <summary>
    /// Immutable settings for one weapon type, built from one entry of the server's "weapons"
    /// array.
    /// </summary>
    public class WeaponBattleConfig
    {
        public readonly EntityType WeaponType;
        public readonly int EnergyRequirement;
        public readonly long Cooldown;
        public readonly float PowerMultiply;
        public readonly float Velocity;

        public WeaponBattleConfig(CommandData data)
        {
            WeaponType = (EntityType)data.GetInt("type");
            EnergyRequirement = data.GetInt("energy");
            Cooldown = data.GetLong("cooldown");

            if (data.ContainsKey("powerMultiply"))
            {
                PowerMultiply = data.GetFloat("powerMultiply");
            }
            else
            {
                // -1 marks an absent multiplier, so callers can tell "not sent" from a real zero.
                PowerMultiply = -1f;
            }

            if (data.ContainsKey("velocity"))
            {
                Velocity = data.GetFloat("velocity");
            }
            else
            {
                // Velocity uses the same -1 marker when the key is absent.
                Velocity = -1f;
            }
        }
    }
}
