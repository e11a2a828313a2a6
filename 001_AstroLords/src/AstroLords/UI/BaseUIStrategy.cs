/*
 * Default display strategy for the base screens, deciding which navigation buttons, menu buttons,
 * resource counters and general-panel buttons are visible and which actions are allowed. Screens
 * pass their controls to the handle methods, which store the references and apply isShowButtons.
 * Here isShowButtons is always true, so only a subclass that overrides it hides controls. updateUi
 * reuses the stored references, and ApplyAnotherStrategy copies them from the previous strategy,
 * so a new strategy can restyle controls it was never given. Most hooks here are empty or
 * permissive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Base.Logic;
using AstroLords.Buffs;
using AstroLords.Domain.Base;
using Assets.Scripts.Common;
using AstroLords.Domain.Diplomacy;
using AstroLords.Domain;
using AstroLords.Domain.OortCloud;
using AstroLords.OortCloud;
using AstroLords.Player;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Shop;

namespace AstroLords.UI
{
    public class BaseUIStrategy
    {

        protected GameObject _controlPanel;

        protected UIEventListener _oortButton;
        protected UIEventListener _arenaNavigationButton;
        protected UIEventListener _hangarNavigationButton;
        protected UIEventListener _baseNavigationButton;

        protected UIEventListener _shopButton;
        protected UIEventListener _auctionButton;
        protected UIEventListener _scienceButton;
        protected UIEventListener _diplomacyButton;
        protected UIEventListener _mailButton;
        protected UIEventListener _ratingButton;
        protected UIEventListener _missionsButton;
        
        protected GameObject _generalPanel;


        /// <summary>
        /// No diplomacy relation by default; the setter discards the value.
        /// </summary>
        public virtual DiplomacyRelationInfo relationship { get { return null; } set {} }

        /// <summary>
        /// Copies control references from the strategy being replaced. The general panel is taken
        /// only if this strategy has none. The other controls are taken only if this strategy has
        /// neither an Oort nor a shop button yet, so references it already holds are never
        /// overwritten. updateUi then applies this strategy's visibility rules to the copied
        /// controls.
        /// </summary>
        public virtual void ApplyAnotherStrategy(BaseUIStrategy strategy)
        {
            if (null == _generalPanel)
            {
                _generalPanel = strategy._generalPanel;
            }

            if (null != _oortButton || null != _shopButton) return;

            _controlPanel = strategy._controlPanel;

            _oortButton = strategy._oortButton;
            _arenaNavigationButton = strategy._arenaNavigationButton;
            _hangarNavigationButton = strategy._hangarNavigationButton;
            _baseNavigationButton = strategy._baseNavigationButton;

            _shopButton = strategy._shopButton;
            _auctionButton = strategy._auctionButton;
            _scienceButton = strategy._scienceButton;
            _diplomacyButton = strategy._diplomacyButton;
            _mailButton = strategy._mailButton;
            _ratingButton = strategy._ratingButton;
            _missionsButton = strategy._missionsButton;

            updateUi();
        }

        public virtual long ServerTick { get { return AppGlobalVariables.ServerTick; } }

        /// <summary>
        /// True only when both the current player and the shown player exist and their names
        /// differ. The comparison is by name and case-sensitive.
        /// </summary>
        public virtual bool isAlienBaseShowed { get { if (PlayerModel.CurrPlayer == null || BaseView2.ShownPlayer == null) { return false; } return PlayerModel.CurrPlayer.Name != BaseView2.ShownPlayer.Name; } }
        public virtual bool isShowBuildDialog { get { return true; } }

        public virtual bool isAccessClickOnBuildings { get { return true; } }
        public virtual bool isAccessDragHangarItems { get { return true; } }
        public virtual bool isAccessOpenEnhancementPopUp { get { return true; } }

        /// <summary>
        /// Selects the base by its id, then starts the camera's intro move.
        /// </summary>
        public virtual void selectBase(BaseInfo baseInfo)
        {
            BaseModel.SelectBase(baseInfo.id);
            MainCamera.Instance.InertialCamera.StartIntroMove();
        }

        public virtual bool isAccessToLoadScene(string scene)
        {
            return true;
        }

        public virtual string getShowedUserName
        {
            get
            {
                return PlayerModel.CurrPlayer.Name;
            }
        }

        /// <summary>
        /// Only the current player's own hangar may be loaded, by an exact, case-sensitive name
        /// match.
        /// </summary>
        public virtual bool isAccessToLoadHangarSceneForUser(string userName)
        {
            return userName.Equals(PlayerModel.CurrPlayer.Name);
        }

        /// <summary>
        /// Returns null when no player is shown. Otherwise it returns one USER_ASTEROID entry per
        /// base of the current player, named after the base owner, who is looked up by PlayerId.
        /// </summary>
        public virtual List<OortEntityModel> AllUserBasesForComponent(Component component)
        {
            List<OortEntityModel> result = new List<OortEntityModel>();

            if (BaseView2.ShownPlayer == null)
            {
                return null;
            }

            foreach (var b in PlayerModel.CurrPlayer.Bases)
            {
                result.Add(new OortAsteroidModel(OortEntityType.USER_ASTEROID, PlayerModel.GetPlayer(b.PlayerId).Name, b.Id, string.Empty));
            }

            return result;
        }

        /// <summary>
        /// Stores the four navigation buttons but applies visibility only when the Oort button is
        /// present; if it is null, the other three are stored and left untouched. After toggling,
        /// SendMessageUpwards("Reposition") lets any ancestor with a Reposition method, such as an
        /// NGUI grid or table, lay out the remaining buttons again.
        /// </summary>
        public void handleNavigationButtons(UIEventListener oortButton, UIEventListener arenaNavigationButton, UIEventListener hangarNavigationButton, UIEventListener baseNavigationButton)
        {
            _oortButton = oortButton;
            _arenaNavigationButton = arenaNavigationButton;
            _hangarNavigationButton = hangarNavigationButton;
            _baseNavigationButton = baseNavigationButton;

            if (_oortButton == null) return;

            updateNavigationButtons();
            _oortButton.SendMessageUpwards("Reposition");
        }

        /// <summary>
        /// Stores the control panel and its seven buttons. Without a shop button, only the menu
        /// group and the resource counters are toggled. With one, the notification bar and each
        /// button's parent object are toggled too, and the layout above is asked to reposition.
        /// </summary>
        public void handleControlPanelButtons(GameObject controlPanel, UIEventListener shopButton, UIEventListener auctionButton, UIEventListener scienceButton, UIEventListener diplomacyButton, UIEventListener mailButton, UIEventListener ratingButton, UIEventListener missionsButton)
        {
            _controlPanel = controlPanel;
            _shopButton = shopButton;
            _auctionButton = auctionButton;
            _scienceButton = scienceButton;
            _diplomacyButton = diplomacyButton;
            _mailButton = mailButton;
            _ratingButton = ratingButton;
            _missionsButton = missionsButton;

            if (_shopButton == null)
            {
                updateControlPanel();
                return;
            }

            updateControlPanelButtons();
            _shopButton.SendMessageUpwards("Reposition");
        }

        public virtual void handleBuildingDialog(GameObject dialog)
        {
            
        }

        public virtual void handleHangarPanel(GameObject hangarPanel)
        {
        }

        public virtual void handleHangarButtons(GameObject hangarPanel)
        {
        }

        public virtual void handleHangarLists(GameObject camera)
        {
            
        }

        public virtual void handleHangarWeaponButtons(GameObject hangarPopUp)
        {
        }

        public virtual void handleHangarSkillButtons(GameObject hangarPopUp)
        {
        }

        public virtual void handleMissionsPanel(GameObject missionsPanel)
        {
        }

        /// <summary>
        /// Kept so that updateUi can reapply visibility to this panel after a strategy change.
        /// </summary>
        public virtual void handleGeneralPanel(GameObject generalPanel)
        {
            _generalPanel = generalPanel;
            updateAllButtons(generalPanel);
        }

        /// <summary>
        /// Returns the store data unchanged.
        /// </summary>
        public virtual StoreInfo handleHangarStoreWeapons(StoreInfo storeInfo)
        {
            return storeInfo;
        }

        public virtual void handleHangarControlPanel(GameObject gameObject)
        {
        }

        /// <summary>
        /// The base is always shown; the setter discards the value.
        /// </summary>
        public virtual bool isShowBase { get { return true; } set { } }

        public virtual void handleResources(Transform resourceContainer)
        {
            
        }

        protected virtual bool isShowButtons { get { return true; } }
        public virtual bool ShowResources { get { return true; } }

        /// <summary>
        /// Builds a new BaseInfo from the shown base on every read, or returns null when no base is
        /// shown.
        /// </summary>
        public virtual BaseInfo SelectedBase
        {
            get
            {
                if (BaseView2.ShownBase == null)
                {
                    return null;
                }

                return new BaseInfo(BaseView2.ShownBase);
            }
        }

        /// <summary>
        /// Needs handleNavigationButtons to have stored all four buttons, since each one is
        /// dereferenced.
        /// </summary>
        protected virtual void updateNavigationButtons()
        {
            GameObjectUtils.setActive(_oortButton.gameObject, isShowButtons);
            GameObjectUtils.setActive(_arenaNavigationButton.gameObject, isShowButtons);
            GameObjectUtils.setActive(_hangarNavigationButton.gameObject, isShowButtons);
            GameObjectUtils.setActive(_baseNavigationButton.gameObject, isShowButtons);
        }

        /// <summary>
        /// Toggles the menu and resources first, then the notification bar found anywhere under the
        /// control panel, and then the parent of each button, so each button's container is shown
        /// or hidden along with it.
        /// </summary>
        protected virtual void updateControlPanelButtons()
        {
            updateControlPanel();

            GameObjectUtils.setActive(GameObjectUtils.getRecursiveComponentInChilds<NotificationsBarBehaviour>(_controlPanel.transform).gameObject, isShowButtons);
            GameObjectUtils.setActive(_shopButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_auctionButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_scienceButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_diplomacyButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_mailButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_ratingButton.transform.parent.gameObject, isShowButtons);
            GameObjectUtils.setActive(_missionsButton.transform.parent.gameObject, isShowButtons);
        }

        /// <summary>
        /// Finds the menu group and the four resource counters by child name under the control
        /// panel; these names must match the scene objects exactly.
        /// </summary>
        protected virtual void updateControlPanel()
        {
            GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "menu_buttons"), isShowButtons);
            GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_credits"), isShowButtons);
            GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_deiterium"), isShowButtons);
            GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_tritium"), isShowButtons);
            GameObjectUtils.setActive(GameObjectUtils.recursiveChildByName(_controlPanel, "res_uranium"), isShowButtons);
        }

        /// <summary>
        /// Reapplies visibility to whichever controls are stored, skipping any group whose key
        /// reference is null. ApplyAnotherStrategy calls it after copying references.
        /// </summary>
        protected void updateUi()
        {
            if (null != _oortButton)
            {
                updateNavigationButtons();
                _oortButton.SendMessageUpwards("Reposition");
            }

            if (null != _shopButton)
            {
                updateControlPanelButtons();
                _shopButton.SendMessageUpwards("Reposition");
            }

            if (null != _generalPanel)
            {
                handleGeneralPanel(_generalPanel);
            }
        }

        /// <summary>
        /// A sprite counts as button decoration when its sprite name is one of three fixed decor
        /// names and its parent's name contains "btn" or "button" in any case; that parent is then
        /// shown or hidden. For example, a "btn-decor" sprite under "Btn_Repair" toggles
        /// "Btn_Repair", while one under "panel_bg" is ignored.
        /// </summary>
        protected void updateAllButtons(GameObject gameObject)
        {
            var allButtonsDecor = GameObjectUtils.getRecursiveComponentsInChilds<UISprite>(gameObject.transform);

            foreach (var buttonDecor in allButtonsDecor)
            {
                if (!(buttonDecor.spriteName.Equals("border - left") || buttonDecor.spriteName.Equals("btn-decor") || buttonDecor.spriteName.Equals("standart_button_decor_left")))
                {
                    continue;
                }

                if (!(buttonDecor.transform.parent.name.ToLower().Contains("btn") || buttonDecor.transform.parent.name.ToLower().Contains("button")))
                {
                    continue;
                }

                setButtonVisibility(buttonDecor.transform.parent.gameObject, isShowButtons);
            }
        }

        protected void setButtonVisibility(GameObject button, bool isVisibility)
        {
            // Objects whose names contain "close" or "cross" are never toggled, e.g. "btn_close"
            // stays as it is. The match is case-sensitive, so "btn_Close" would still be toggled.
            if (isClosedButton(button)) return;

            GameObjectUtils.setActive(button, isVisibility);
        }

        protected bool isClosedButton(GameObject button)
        {
            return button.name.Contains("close") || button.name.Contains("cross");
        }
    }
}
