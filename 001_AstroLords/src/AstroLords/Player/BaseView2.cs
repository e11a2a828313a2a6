/*
 * Holds, as static state, which player and which of their bases the UI is showing, and keeps the
 * base scene's asteroid object in step with that choice. SetShownPlayer and SetShownBase change
 * the selection. SetShownBase rebuilds the asteroid when the "base" scene is active, then notifies
 * ShownBaseChanges observers and raises OnCurrentIndexBaseChanged. ShowAsteroid reuses the current
 * BaseAsteroid when it suits the base type and otherwise creates a fresh one; after that it
 * refreshes hex types, building views and the selection panel. UpdateAsteroidExpirationView adds
 * random explosions as a base nears expiry.
 */
using System;
using System.Collections.Generic;
using AstroLords.Base;
using AstroLords.Base.Buildings;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Base;
using Assets.Scripts.Clean.Configuration;
using AstroLords.Observers;
using UnityEngine;

namespace AstroLords.Player
{
    class BaseView2
    {
        #region Shown player
        public static PlayerModel _shownPlayer;
        public static PlayerModel ShownPlayer
        {
            get
            {
                return _shownPlayer;
            }
        }
        /// <summary>
        /// The shown player is replaced even when that player has no base with shownBaseId. In that
        /// case the previous shown base id is kept and no change is announced.
        /// </summary>
        public static void SetShownPlayer(string interactingUserName, long shownBaseId)
        {
            _shownPlayer = PlayerModel.GetPlayer(interactingUserName);
            if (_shownPlayer.GetBaseModel(shownBaseId) != null)
            {
                SetShownBase(shownBaseId);
            }
        }
        public static bool IsCurrPlayerShown
        {
            get
            {
                return ShownPlayer.Id == PlayerModel.CurrPlayer.Id;
            }
        }
        /// <summary>
        /// Clears only the player. The shown base id is kept, but ShownBase returns null until a
        /// player is set again.
        /// </summary>
        public static void Reset()
        {
            _shownPlayer = null;
        }
        #endregion

        #region Shown Base
        private static AstroLords.Observers.Observable _shownBaseChanges = new Observable();
        /// <summary>
        /// -1 means no base is selected, and ShowAsteroid does nothing while the id holds that
        /// value.
        /// </summary>
        public static long _shownBaseId = -1;
        public static long ShownBaseId
        {
            get
            {
                return _shownBaseId;
            }
        }

        public static IReadonlyBaseModel ShownBase
        {
            get
            {
                if (ShownPlayer == null)
                {
                    return null;
                }
                return ShownPlayer.GetBaseModel(ShownBaseId);
            }
        }
        public static IObservable ShownBaseChanges
        {
            get
            {
                return _shownBaseChanges;
            }
        }
        /// <summary>
        /// The asteroid is rebuilt before observers and the event are notified, so listeners in the
        /// base scene find the new asteroid already in place.
        /// </summary>
        public static void SetShownBase(long shownBaseId)
        {
            _shownBaseId = shownBaseId;
            if (Scene.CurrentSceneName == "base")
            {
                ShowAsteroid();
            }
            _shownBaseChanges.NotifyObservers();
            if (OnCurrentIndexBaseChanged != null)
                OnCurrentIndexBaseChanged();
        }
        public static event Action OnCurrentIndexBaseChanged;

        /// <summary>
        /// Only stores the id and reloads the "base" scene; no observers are notified here.
        /// </summary>
        public static void SetShownBaseAndReloadScene(long shownBaseId)
        {
            _shownBaseId = shownBaseId;
            Scene.LoadScene("base", false, true);
        }
        /// <summary>
        /// The getter yields -1 when the shown player has no base with the stored id. The setter
        /// maps an index to a base id through the shown player and then goes through SetShownBase.
        /// </summary>
        public static int ShownBaseInd
        {
            get
            {
                IReadonlyBaseModel model = ShownPlayer.GetBaseModel(_shownBaseId);
                if (model == null)
                    return -1;
                return model.Index;
            }

            set
            {
                SetShownBase(ShownPlayer.GetBaseIdByIndex(value));
            }
        }
        /// <summary>
        /// Unlike IsCurrPlayerShown, this returns false when there is no current player instead of
        /// reading its Id.
        /// </summary>
        public static bool IsPlayersBase
        {
            get
            {
                return PlayerModel.CurrPlayer == null ? false : PlayerModel.CurrPlayer.Id == ShownPlayer.Id;
            }
        }
        #endregion

        #region Shown base asteroid
        private static BaseAsteroid _shownBaseAsteroidModel = null;
        public static BaseAsteroid ShownBaseAsteroidModel
        {
            get
            {
                return _shownBaseAsteroidModel;
            }
        }
        /// <summary>
        /// Skips all work while no base is selected, or while a scene change is heading to a scene
        /// other than "base".
        /// </summary>
        static void ShowAsteroid()
        {
            if (ShownBaseId == -1 || (Scene.IsSceneChanging && Scene.LoadedSceneName != "base"))
            {
                return;
            }
            // An existing asteroid is kept when it can display the shown base's type and no forced
            // replacement is pending. Otherwise the old one is destroyed, and a new instance is
            // created at the origin with unit scale and no rotation.
            if (_shownBaseAsteroidModel != null && _shownBaseAsteroidModel.CanBeShownFor(ShownBase.Type) && _destroyNextAsteroid == false)
            {
            }
            else
            {
                if (_shownBaseAsteroidModel != null || _destroyNextAsteroid)
                {
                    _destroyNextAsteroid = false;
                    HideAsteroid();
                }
                _shownBaseAsteroidModel = CommonResourceContainer.CreateAsteroidInstance(ShownBase.Type);
                _shownBaseAsteroidModel.AsteroidId = ShownBaseId;
                _shownBaseAsteroidModel.transform.position = Vector3.zero;
                _shownBaseAsteroidModel.transform.localScale = Vector3.one;
                _shownBaseAsteroidModel.transform.localRotation = Quaternion.identity;
            }
            if (null != ShownBaseAsteroidModel.HexBuilder)
            {
                SetHexTypes();
            }
            ShownBaseAsteroidModel.UpdateBuildingViews();

            AsteroidSelectionPanelView.UpdateAsteroidSelectionPanel();
        }

        /// <summary>
        /// A hex counts as a resource hex when its line and linePosition match a configured
        /// position's radius and shiftOnRadius. Such hexes get the opening level that the base
        /// config gives for them; all other hexes become common hexes.
        /// </summary>
        private static void SetHexTypes()
        {
            // set hexagon sprites
            List<BasesConfig.BaseConfig.HexPosition> resPos = BasesConfig.Instance.GetBaseConfig(ShownBase.Type).GetResourcePositions();
            foreach (Hexagon hex in ShownBaseAsteroidModel.HexBuilder.Hexes)
            {
                bool isBaseHex = false;
                foreach (BasesConfig.BaseConfig.HexPosition resPosition in resPos)
                {
                    if (resPosition.radius == hex.line
                        && resPosition.shiftOnRadius == hex.linePosition)
                    {
                        isBaseHex = true;
                        break;
                    }
                }
                if (isBaseHex)
                {
                    hex.SetResourceHexType(BasesConfig.Instance.GetBaseConfig(ShownBase.Type).GetResourceOpeningLevel(hex));
                }
                else
                {
                    hex.SetCommonHexType();
                }
            }
        }

        /// <summary>
        /// Within a configured lead time before expiry, each frame triggers an explosion at random
        /// with probability 1 - exp(-alpha * deltaTime), where alpha = 2.1 * (1 - remaining /
        /// leadTime)^2 is a rate per second. Example: with half the lead time left, delta is 0.5,
        /// squared it is 0.25, so alpha is 0.525, and a 0.02 s frame gives about a 1% chance. At
        /// expiry alpha reaches 2.1. An ExpirationTime of 0 turns the effect off.
        /// </summary>
        public static void UpdateAsteroidExpirationView()
        {
            if (ShownBase == null || ShownBase.ExpirationTime == 0)
                return;

            var dt = ShownBase.ExpirationTime - AppGlobalVariables.ServerTick;
            if (dt >= BasesConfig.Instance.LifetimeExpireUINotificationInAdvanceInterval)
                return;

            float delta = 1 - (float)dt / BasesConfig.Instance.LifetimeExpireUINotificationInAdvanceInterval;
            delta *= delta;

            var alpha = 2.1f * delta;
            var probability = 1f - Mathf.Exp(-alpha * Time.deltaTime);
            var doExplosion = UnityEngine.Random.value < probability;
            if (doExplosion)
                _shownBaseAsteroidModel.ShowExplosion();
        }

        /// <summary>
        /// Set by MakeNextHideAsteroidDestroyAsteroid to make the next ShowAsteroid replace the
        /// asteroid even when it could be reused. The flag is cleared when the replacement happens.
        /// </summary>
        static bool _destroyNextAsteroid = false;
        public static void MakeNextHideAsteroidDestroyAsteroid()
        {
            _destroyNextAsteroid = true;
        }

        /// <summary>
        /// Calls the asteroid's own Destroy before removing its GameObject, then clears the
        /// reference so that ShowAsteroid creates a new asteroid.
        /// </summary>
        static void HideAsteroid()
        {
            if (_shownBaseAsteroidModel == null)
            {
                return;
            }
            _shownBaseAsteroidModel.Destroy();
            if (_shownBaseAsteroidModel != null)
            {
                UnityEngine.Object.Destroy(_shownBaseAsteroidModel.gameObject);
            }
            _shownBaseAsteroidModel = null;
        }
        #endregion
        private static Dictionary<long, BaseAsteroid> _hiddenAsteroids = new Dictionary<long, BaseAsteroid>();

        /// <summary>
        /// Returns true when the starbase is switched off and a confirmation popup was opened, and
        /// false otherwise. The enable request is sent only if the player confirms, which happens
        /// after this method has returned.
        /// </summary>
        public static bool ShowEnableStarbaseIfDisabled()
        {
            if (!ShownBase.Starbase.Switch.Enabled)
            {
                ConfirmationPopup.Show(success => 
                    { 
                        if (success) StarbaseController.SendStarbaseSwitchState(ShownBaseId, PlayerModel.CurrPlayer.Id, true); 
                    }, 
                    AstroLordsLocalization.getValue("STAR_BASE_ENABLE_QUESTION"));
                return true;
            }
            return false;
        }
    }
}
