/*
 * Shows one inventory or shop lot in a slot and lets the player click or drag it. Init chooses a
 * path: an identifiable lot with an empty name shows a placeholder for its type; a countable lot
 * fills the count, picture and shell extras; any other lot goes to ShowIdentifyable, which
 * switches sub-views by entity type. Dragging subscribes to the DragDropItem on the same object
 * and adds up drag deltas. On drop it either destroys the slot and reports the target and lot, or
 * puts the slot back under its parent. Update keeps the officer timer in step with an in-use
 * durable card.
 */
using AstroLords.Buffs;
using AstroLords.Domain;
using AstroLords.Tutorial;
using AstroLords.Cards;

using System;
using System.Collections.Generic;
using AstroLords.Shop;
using UnityEngine;

namespace AstroLords.Shop
{
    public class StorageSlotView : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider _sizeCollider;

        /// <summary>
        /// Set only by the full Init path; click, drop and timer updates all read it.
        /// </summary>
        protected ShopLot _lot;
        /// <summary>
        /// Recorded in Init so that a drop that doesn't count as a move can put the slot back under
        /// this transform.
        /// </summary>
        private Transform _parent;
        private Action<ShopLot> _onClick;
        private Action<DragDropContainer, ShopLot> _onDragDrop;
        private bool _draggingEnabled;
        /// <summary>
        /// True from the first drag delta until the drop; while it is true, InitDragging keeps
        /// _totalDrag.
        /// </summary>
        private bool _draggingInProcess;
        private DragDropItem _draggingItem;
        /// <summary>
        /// Sum of all drag deltas since the last reset; OnDropped uses it to tell a real move from
        /// a click-sized jitter.
        /// </summary>
        private Vector2 _totalDrag;
        [SerializeField]
        private Collider _draggingCollier;
        [SerializeField]
        private List<GameObject> _disableOnDrag;
        /// <summary>
        /// Guards SetSubscribed so the drop and drag handlers are never added or removed twice.
        /// </summary>
        private bool _subscribed;

        #region countable lot parameters
        [SerializeField]
        private UILabel _count;
        [SerializeField]
        private UISprite _countBackground;
        [SerializeField]
        private UISprite _itemPic;
        [SerializeField]
        private UISprite _weaponCategoryPic;
        [SerializeField]
        private UISprite _shellBubblePic;
        [SerializeField]
        private UISprite _hexagonBackground;
        [SerializeField]
        private UILabel _entityName;
        #endregion

        [SerializeField]
        private UIGrid _buffIconsParent;
        [SerializeField]
        private UISprite _buffIconPrefab;
        /// <summary>
        /// Pooled icon instances reused between calls to ShowBuffIcons; its length is set by
        /// AdjustViewsCount.
        /// </summary>
        private List<UISprite> _shownBuffIcons = new List<UISprite>();

        #region OfficerImproveArtifact default variables

        [SerializeField]
        private GameObject _officerImproveArtifactRoot;
        [SerializeField]
        private UISprite _officerPic;
		[SerializeField]
		private UISprite _officerCardPic;
		[SerializeField]
		private TimeOutputLabel _officerDuration;
        [SerializeField]
        private UILabel _officerType;
        [SerializeField]
        private GameObject _cardGlow;

        [SerializeField]
        private GameObject _inUseIcon;
        #endregion
        [SerializeField]
        private GameObject _contractRoot;
        [SerializeField]
        private TimeOutputLabel _contractDuration;
        [SerializeField]
        private GameObject _surprizeRoot;

        #region Boss
        [SerializeField]
        private IdentifyableBossCardView _bossView;
        #endregion

        #region QuestCard
        [SerializeField]
        protected IdentifyableQuestCardView _questCardView;
        #endregion

        #region

        [SerializeField]
        private GameObject _packRoot;
        #endregion


        TweenColor _specialGlow;

        [SerializeField]
        private GameObject _existingItemParent;
        [SerializeField]
        private IdentifyablePlaceHolderView _emptyItemParent;

        /// <summary>
        /// The box collider's x and y; its depth is dropped by the conversion to Vector2.
        /// </summary>
        public Vector2 Size
        {
            get
            {
                return _sizeCollider.size;
            }
        }

        /// <summary>
        /// A lot can be shown again on the same view, so each branch below turns its own sub-views
        /// on or off.
        /// </summary>
        public virtual void Init(ShopLot lot, bool draggingEnabled, Action<DragDropContainer, ShopLot> onDragDrop, Action<ShopLot> onClick)
        {
            if (lot is ShopIdentifiableLot
               && string.IsNullOrEmpty((lot as ShopIdentifiableLot).Name))
            {
                // Empty named slot: shows only the placeholder, turns dragging off and returns
                // before _lot, _onClick and the parent are recorded, and without activating the
                // object.
                SetItemExistance(false);
                SetEmptyPlaceHolderView(lot.Type);
                InitDragging(false, null);
                return;
            }
            else
            {
                SetItemExistance(true);
            }
            // Sets local z to 0 and keeps x and y; OnDropped does the same after a drag.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

            gameObject.SetActive(true);
            _lot = lot;
            _onClick = onClick;
            InitDragging(draggingEnabled, onDragDrop);

            _parent = transform.parent;

            // Any lot that is not countable is handed on as an identifiable lot.
            if(lot is ShopCountableLot)
            {
                ShowCountable(lot as ShopCountableLot);
            }
            else
            {
                ShowIdentifyable(lot as ShopIdentifiableLot);
            }
        }

        private void OnClick()
        {
            // A click with no callback from Init does nothing.
            if (_onClick != null)
            {
                _onClick(_lot);
            }
        }

        protected void InitDragging(bool draggingEnabled, Action<DragDropContainer, ShopLot> onDragDrop)
        {
            _onDragDrop = onDragDrop;
            _draggingEnabled = draggingEnabled;
            _draggingItem = GetComponent<DragDropItem>();
            // Without a DragDropItem, only the flags and callback are stored; the collider and
            // subscriptions stay as they are.
            if (_draggingItem == null) return;

            _draggingItem.enabled = _draggingEnabled;
            if (_draggingCollier != null) _draggingCollier.enabled = _draggingEnabled;
            // Keeps the running drag distance if Init runs again in the middle of a drag.
            if (!_draggingInProcess) _totalDrag = Vector2.zero;

            // Turning dragging off here does not remove the subscriptions; that happens on drop or
            // in OnDisable.
            if (_draggingEnabled)
            {
                SetSubscribed(true);
            }
        }

        private void SetSubscribed(bool subscribe)
        {
            if (_subscribed == subscribe) return;

            _subscribed = subscribe;

            if (subscribe)
            {
                _draggingItem.OnDrop += OnDropped;
                _draggingItem.OnDragging += OnDragging;
            }
            else
            {
                _draggingItem.OnDrop -= OnDropped;
                _draggingItem.OnDragging -= OnDragging;
            }
        }

        void OnDragging(Vector2 delta)
        {
            _totalDrag += delta;
            _draggingInProcess = true;
            if(_disableOnDrag!= null)
            {
                // Hides the listed objects while the slot moves; they come back only if the drop
                // turns out not to be a move.
                _disableOnDrag.ForEach((g) => {g.SetActive(false); });
            }
        }

        void OnDropped(DragDropContainer draggingTarget)
        {
            _draggingInProcess = false;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

            AppUtils.Assert(_draggingEnabled, "Drag drop shouldnt occur, dragging disabled");

            bool haveBeenMoved = true;
            // Squared length under 1 means no move: total drag (0.6, 0.6) gives 0.72 and the slot
            // goes back; (1, 0) gives 1 and counts as moved.
            if (Vector3.SqrMagnitude(_totalDrag) < 1f)
            {
                haveBeenMoved = false;
            }

            if (haveBeenMoved)
            {
                // Unsubscribes before the object is destroyed so the DragDropItem holds no
                // handlers on a dead view.
                SetSubscribed(false);
                if(this != null && gameObject != null) // place where app crashed.
                    GameObject.DestroyImmediate(gameObject);
                else
                    Debug.Log("WTF");

                // The callback runs after the destroy; the slot's GameObject is already gone when
                // the receiver gets the target and lot.
                if (_onDragDrop != null)
                {
                    _onDragDrop(draggingTarget, _lot);
                }
            }
            else
            {
                _totalDrag = Vector2.zero;
                if (_disableOnDrag != null)
                {
                    _disableOnDrag.ForEach((g) => { g.SetActive(true); });
                }
                // Puts the slot back under the parent recorded in Init, then tells NGUI the parent
                // changed so the widgets update their panel.
                transform.parent = _parent;
                NGUITools.MarkParentAsChanged(gameObject);
            }
        }

        void OnDisable()
        {
            // Runs on every disable, so a hidden or destroyed slot stops getting drag events;
            // SetSubscribed ignores it when nothing is subscribed.
            SetSubscribed(false);
        }

        private void ShowCountable(ShopCountableLot countableLot)
        {
            if(_itemPic != null)
            {
                _itemPic.spriteName = AtlasManager.GetEntityPicName(_lot.Type, true);
                _itemPic.MakePixelPerfect();
            }

            // A count of -1 hides the count label and its background.
            if(countableLot.Count != -1)
            {
                if(_count != null)
                {
                    _count.gameObject.SetActive(true);
                    _count.text = countableLot.Count.ToString();
                }
                if(_countBackground != null)
                {
                    _countBackground.gameObject.SetActive(true);
                }

                if (countableLot.AdditionalCount > 0 && _count != null)
                {
                    // Appends the second number: Count 3 with AdditionalCount 10 shows "3/10";
                    // zero or a negative value shows just "3".
                    _count.text += string.Format("/{0}", countableLot.AdditionalCount);
                }

                // Called after the text is final, so the background is scaled with the full
                // string, the "/N" part included.
                ShopSlotView.ScaleCountBackground(_count, _countBackground);
            }
            else
            {
                if (_count != null)
                {
                    _count.gameObject.SetActive(false);
                }
                if (_countBackground != null)
                {
                    _countBackground.gameObject.SetActive(false);
                }
            }

            #region Beautifying weapon and sheel presentation
            // Only shells get the weapon category icon, bubble and hexagon; every other category
            // hides all three.
            if (Entity.EntityTypeToCategory(_lot.Type) == EntityCategory.Shell)
            {
                if (_weaponCategoryPic != null)
                {
                    GameObjectUtils.setActive(_weaponCategoryPic.gameObject, true);
                    // The category comes from the weapon config for this lot's type.
                    _weaponCategoryPic.spriteName = AtlasManager.GetWeaponCategoryPicName(WeaponConfig.Instance.GetConfig(_lot.Type).category);
                }
                if (_shellBubblePic != null)
                {
                    _shellBubblePic.gameObject.SetActive(true);
                    _shellBubblePic.spriteName = AtlasManager.GetWeaponBubblePicName(_lot.Type);
                }
                if (_hexagonBackground != null)
                {
                    _hexagonBackground.gameObject.SetActive(true);
                }
            }
            else
            {
                if (_weaponCategoryPic != null)
                {
                    GameObjectUtils.setActive(_weaponCategoryPic.gameObject, false);
                }
                if (_shellBubblePic != null)
                {
                    _shellBubblePic.gameObject.SetActive(false);
                }
                if (_hexagonBackground != null)
                {
                    _hexagonBackground.gameObject.SetActive(false);
                }
            }

            if (_entityName != null)
            {
                _entityName.text = _lot.GetLocalizedName();
            }
            #endregion

            // Registers this transform with the tutorial under the entity type's name;
            // identifiable lots use the lot name instead.
            TutorialControl.SetTutorialControlName(Entity.EntityTypeToName(_lot.Type), transform);
        }

        /// <summary>
        /// Replaces the label text only: visibility, the "/N" suffix and the background size are
        /// left as they are.
        /// </summary>
        public void SetCount(int count)
        {
            if (_count != null)
            {
                _count.text = count.ToString();
            }
        }

        private void ShowIdentifyable(ShopIdentifiableLot identifiableLot)
        {
            if(_buffIconPrefab != null)
            {
                _buffIconPrefab.gameObject.SetActive(false);
            }

            #region Почти общие параменты
            if (_entityName != null)
            {
                _entityName.text = _lot.GetLocalizedName();
            }
            #endregion

            // Turns every type-specific root on or off first, so a reused view shows only the
            // block for the current type.
            _officerImproveArtifactRoot.SetActive(identifiableLot.Type == EntityType.Officer 
                                               || identifiableLot.Type == EntityType.Improve
                                               || identifiableLot.Type == EntityType.Artifact);
            if(_contractRoot != null)
            {
                _contractRoot.SetActive(identifiableLot.Type == EntityType.Contract);
            }
            if (_packRoot != null)
            {
                _packRoot.SetActive(identifiableLot.Type == EntityType.Pack);
            }


            if(_surprizeRoot != null)
            {
                _surprizeRoot.SetActive(identifiableLot.Type == EntityType.Surprise);
            }

            if (_bossView != null)
            {
                _bossView.gameObject.SetActive(identifiableLot.Type == EntityType.Boss);
            }

            if (_questCardView != null)
            {
                _questCardView.gameObject.SetActive(identifiableLot.Type == EntityType.QuestCard);
            }

            // Resets the glow tween, card tint and gold glow before the switch; otherwise a view
            // reused from a special or gold lot would keep those effects.
            if (_officerPic != null && _officerPic.GetComponent<TweenColor>() != null)
            {
                _officerPic.GetComponent<TweenColor>().enabled = false;
            }

            if (_officerCardPic != null)
            {
                _officerCardPic.color = Color.white;
            }

            #region card glow
            if (_cardGlow != null)
            {
                _cardGlow.SetActive(false);
            }
            #endregion
            // The in-use icon depends only on the lot's InUse flag, whatever the type.
            GameObjectUtils.setActive(_inUseIcon, identifiableLot.InUse);
            switch(identifiableLot.Type)
            {
                // Contract: only the remaining duration is written; Surprise shows its root and
                // nothing more.
                case EntityType.Contract:
                    _contractDuration.Duration = identifiableLot.RemainingDuration;
                    break;
                // Improve, Officer and Artifact share one root and differ in extras: Improve shows
                // the timer without a type line, Officer shows both the timer and its localized
                // description, Artifact hides both.
                case EntityType.Improve:
                    _officerImproveArtifactRoot.SetActive(true);
                    _officerDuration.gameObject.SetActive(true);
                    if (_officerType != null)
                    {
                        _officerType.gameObject.SetActive(false);
                    }

                    _officerDuration.Duration = identifiableLot.RemainingDuration;
                    _officerCardPic.spriteName = AtlasManager.GetCardPicName(identifiableLot.Name);
                    _officerPic.spriteName = AtlasManager.GetIdentifyableEntityPicName(identifiableLot.Type, identifiableLot.Name);

                    // A card sprite name that contains "gold" turns on the glow object.
                    if (_officerCardPic.spriteName.Contains("gold") && _cardGlow != null)
                    {
                        _cardGlow.SetActive(true);
                    }

                    ShowBuffIcons(identifiableLot.Name);

                    break;
                case EntityType.Officer:
                    _officerImproveArtifactRoot.SetActive(true);
                    _officerDuration.gameObject.SetActive(true);
                    _officerDuration.Duration = identifiableLot.RemainingDuration;
                    _officerCardPic.spriteName = AtlasManager.GetCardPicName(identifiableLot.Name);
                    if (_officerCardPic.spriteName.Contains("gold") && _cardGlow != null)
                    {
                        _cardGlow.SetActive(true);
                    }
                    _officerPic.spriteName = AtlasManager.GetIdentifyableEntityPicName(identifiableLot.Type, identifiableLot.Name);
                    if (_officerType != null)
                    {
                        _officerType.gameObject.SetActive(true);
                        _officerType.text = identifiableLot.GetLocalizedDescription();
                    }

                    ShowBuffIcons(identifiableLot.Name);

                    break;
                case EntityType.Artifact:
                    _officerImproveArtifactRoot.SetActive(true);
                    _officerDuration.gameObject.SetActive(false);
                    if (_officerType != null)
                    {
                        _officerType.gameObject.SetActive(false);
                    }

                    _officerCardPic.spriteName = AtlasManager.GetCardPicName(identifiableLot.Name);

                    if (_officerCardPic.spriteName.Contains("gold") && _cardGlow != null)
                    {
                        _cardGlow.SetActive(true);
                    }
                    _officerPic.spriteName = AtlasManager.GetIdentifyableEntityPicName(identifiableLot.Type, identifiableLot.Name);

                    ShowBuffIcons(identifiableLot.Name);

                    break;
                case EntityType.Surprise:
                    break;
                case EntityType.Boss:
                    if (_bossView != null)
                    {
                        // The boss view receives the lot cast as ShopCardLot.
                        _bossView.Init(identifiableLot as ShopCardLot);
                    }
                    break;
                case EntityType.QuestCard:
                    if (_questCardView != null)
                    {
                        // The quest view gets a new quest lot built from this lot's id, cast to
                        // int, and name.
                        _questCardView.Init(new ShopQuestLot((int)identifiableLot.Id, identifiableLot.Name, true));
                    }
                    break;
                case EntityType.Pack:
                    if (_packRoot != null)
                    {
                        // Sets the first UISprite found under the pack root to the pack's picture.
                        _packRoot.GetComponentInChildren<UISprite>().spriteName = AtlasManager.GetIdentifyableEntityPicName(identifiableLot.Type, identifiableLot.Name);
                    }
                    break;
            default:
                    // Any other type is only logged; the roots were already turned off above.
                    Debug.LogError("IdentifiableItemView cant show item of type " + identifiableLot.Type);
                    break;
            }

            #region plane сцука текстуры эти в каждую тварь копируют хуевый таймлайн всеравновывжу

            // Runs after the switch because the officer sprite name is set inside it.
            if (_officerPic != null)
            {
                if (_officerPic.GetComponent<TweenColor>() != null)
                {
                    _officerPic.GetComponent<TweenColor>().enabled = false;
                    _officerPic.color = Color.white;
                }

                if (_officerPic.spriteName.Contains("_special"))
                {
                    // Cuts the name at "_special" and drops it with everything after it:
                    // "abc_special_1" becomes "abc".
                    _officerPic.spriteName = _officerPic.spriteName.Remove(_officerPic.spriteName.IndexOf("_special"));

                    //специальная подсветка для спелов, на пики
                    if (_officerPic.GetComponent<TweenColor>() == null)
                    {
                        // Adds a ping-pong tween to magenta once; later special lots reuse the
                        // tween that is already on the sprite and just enable it.
                        TweenColor _specialGlow = _officerPic.gameObject.AddComponent<TweenColor>();
                        _specialGlow.style = UITweener.Style.PingPong;
                        _specialGlow.to = Color.magenta;
                        _specialGlow.Play(true);
                    }
                    _officerPic.GetComponent<TweenColor>().enabled = true;
                }
            }

            #endregion

            TutorialControl.SetTutorialControlName(identifiableLot.Name, transform);
        }

        /// <summary>
        /// Does nothing if there is no icon grid or the enhancement config for this name has no
        /// buffs.
        /// </summary>
        private void ShowBuffIcons(string name)
        {
            if (_buffIconsParent == null)
            {
                return;
            }

            List<BuffConfig> buffConfigs = AppFacade.ConfigController.enhancementConfigByKey(name).BuffsConfig;

            if(buffConfigs == null)
            {
                return;
            }

            // Icons come from the stat entries built from the buffs, one icon per entry, not one
            // per buff.
            List<StatisticsConfigInfo> statConfigs = StatisticsConfigInfo.generateStatConfigsByBuffs(buffConfigs);

            // Brings the pooled list to statConfigs.Count entries; the loop below indexes the pool
            // on that basis.
            AppUtils.AdjustViewsCount(_shownBuffIcons, _buffIconsParent.gameObject, _buffIconPrefab, statConfigs.Count);

            for (int i = 0; i < statConfigs.Count; i++)
            {
                _shownBuffIcons[i].spriteName = statConfigs[i].icon;
            }

            // The grid is laid out after a delay, once the icon count has changed.
            _buffIconsParent.RepositionAfterSmallDelay();
        }

        public void OnActivateSurprizeClick()
        {
            InventorySlot.OnActivateSurprizeClick();
        }

        void Update()
        {
            UpdateRemainingDuration();
        }

        /// <summary>
        /// Runs every frame, but writes only for a ShopCardLot whose card is a DurableCardModel in
        /// use; other lots keep the duration set in ShowIdentifyable.
        /// </summary>
        private void UpdateRemainingDuration()
        {
            if (_officerDuration == null)
            {
                return;
            }

            ShopCardLot currentLot = _lot as ShopCardLot;
            if (currentLot == null || currentLot.Card == null)
            {
                return;
            }

            DurableCardModel card = currentLot.Card as DurableCardModel;
            if (card == null || !card.IsInUse)
            {
                return;
            }

            _officerDuration.Duration = card.Duration;
        }

        /// <summary>
        /// The real item and the placeholder are always shown as opposites.
        /// </summary>
        private void SetItemExistance(bool itemExists)
        {
            if (_existingItemParent != null)
            {
                _existingItemParent.SetActive(itemExists);
            }
            if(_emptyItemParent != null)
            {
                _emptyItemParent.gameObject.SetActive(!itemExists);               
            }
        }

        /// <summary>
        /// Public, so the slot can be turned into an empty placeholder for a given entity type
        /// without a lot.
        /// </summary>
        public void SetEmptyPlaceHolderView(EntityType cardType)
        {           
            SetItemExistance(false);

            if (_emptyItemParent != null)
            {
                _emptyItemParent.Init(cardType);
            }  
        }
    }
}
