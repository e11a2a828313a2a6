/*
 * Shows one quest in an NGUI card and keeps it current by registering as the quest's observer, so
 * each change notification runs UpdateData. UpdateData rebuilds the labels, pictures, action
 * buttons, timer, progress bars and a paged reward list from the quest and its view config.
 * SetQuest must run before any refresh: it moves the observer registration to the new quest and
 * collapses the card when a different quest replaces the old one. OnDisable drops the registration
 * and OnEnable restores it, while Update refreshes the countdown every frame. Button handlers pass
 * player actions to the quest, arena and popup controllers, and battle responses run UpdateData
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Premium;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Quests
{
    public class QuestView : MonoBehaviour, IObserver
    {
        public GameObject CompletedLabel;
        public GameObject FailedLabel;
        public GameObject ArchievedParent;
        public UICheckbox SelectedCheckbox;
        public UISprite BigAdvisorAvatar;
        public UISprite SmallAdvisorAvatar;
        public UILabel Title;
        public GameObject FullDescriptionParent;
        public UIDraggablePanel _fullDescriptionPanel;
        public GameObject CutDescriptionParent;
        public bool _enterBeforeDescriptionAndTip;
        public UILabel Description;
        public UILabel DescriptionWithTip;
        public UnityEngine.GameObject FurtherReadingButton;
        public UILabel Tip;
        public UnityEngine.GameObject TipFurtherButton;

        /// <summary>
        /// Lengths, in characters, above which the further-reading button appears: 800 for a
        /// description without a tip, or 400 for the description and 300 for the tip when the text
        /// is split.
        /// </summary>
        public int FullDescriptionMaxLength = 800;
        public int DescriptionWithTipMaxLength = 400;
        public int TipMaxLength = 300;

        /// <summary>
        /// Description text and its tip paragraph, both produced by SeparateDescriptionParagraphs
        /// during UpdateData.
        /// </summary>
        private string _shownDescription;
        private string _shownTip;

        public UISprite AssociatedPic;
        public UITexture AssociatedPicFromURL;
        public UIButton AssociatedPicInfoButton;
        public ConfigurableSpriteView QuestPic;
        public GameObject ClaimRewardButton;
        public GameObject CompleteNowButton;
        public GameObject CustomActionButton;
        public GameObject CreateBattleButton;
        public GameObject RejoinBattleButton;
        [SerializeField] private GameObject _acceptButtonParent;
        public UILabel CustomActionButtonLabel;
        public GameObject PaidCompleteButton;
        public UITable RewardTable;
       [SerializeField]  private RewardItemView _rewardPrefab;
        /// <summary>
        /// Item views cloned from _rewardPrefab for the reward page on screen;
        /// AppUtils.AdjustViewsCount resizes this list to the page's item count before the items
        /// are filled.
        /// </summary>
        private List<RewardItemView> RewardItems = new List<RewardItemView>();
        /// <summary>
        /// When true, SetQuest enqueues a viewed request for a viewable quest that has not been
        /// viewed yet.
        /// </summary>
        [SerializeField] private bool _makeViewed = true;
        [SerializeField] private CenterGameObject _centering;

        public GameObject Footer;
        public BoxCollider contentCollider;
        public UIToggle UiToggle;
        public QuestsTabView QuestsTabViewObject;
        public GameObject Tweener;
        public UIToggle _contentToggle;
        public RadioButtonHandler _radioButtonHandler;
        [SerializeField] private AstroLords.Tutorial.TutorialControl _tutorialControl;

        [HideInInspector]
        public string UniqueQuestName;

        QuestModel _quest;
        public QuestModel Quest { get { return _quest; } }

        public void SetQuest(QuestModel quest)
        {
            if (_quest != null)//means we have to substitute completed quest
            {
                // Removing the old registration before adding the new one leaves the view
                // observing only the quest it shows.
                _quest.RemoveObserver(this);//observers good practice - remove it
                // Only a replacement with a different Id collapses the card; a refreshed model
                // with the same Id leaves the card open.
                if (quest != null && _quest.Id != quest.Id)
                {
                    _quest = null;
                    CloseTween();
                }
            }
            _quest = quest;

            if (_quest == null)
            {
                Debug.LogError("QuestView.SetQuest");
            }

            _quest.AddObserver(this);

            // Assigning a quest sends no notification, so the first fill is done here directly.
            UpdateData(_quest);

            if (_quest != null && _makeViewed && _quest.Viewable &&
                !_quest.Viewed)
            {
                QuestsController.Instance.EnqueueQuestViewedRequest(_quest.Id);
            }
        }

        private void OnDisable()
        {
            if (_quest != null)
            {
                _quest.RemoveObserver(this);
            }
        }

        /// <summary>
        /// Fills placeholders in config text from the quest's data cells; text is returned
        /// unchanged when there are no cells.
        /// </summary>
        public static string InsertQuestCellsValues (QuestModel quest, string text)
        {
            if (quest.DataCells == null)
            {
                return text;
            }
            foreach (var key in quest.DataCells.Keys)
            {
                string value;
                quest.TryGetDataCellStringValue(key, out value);
                // "L{key}" is replaced with the localized value before "{key}" with the raw value.
                // In the other order, "L{key}" would already read "L" followed by the value.
                // Example: key count with value 5 turns "{count}" into "5".
                string toReplace = "L{" + key + "}";
                text = text.Replace(toReplace, AstroLordsLocalization.getValue(value));
                toReplace = "{" + key + "}";
                text = text.Replace(toReplace, value);
            }
            return text;
        }

        /// <summary>
        /// The argument is ignored and everything is read from _quest, so SetQuest must have run
        /// first; ResponceForCreateBattleFromCard calls this with null for that reason.
        /// </summary>
        public void UpdateData(IObservable data)
        {
            QuestViewConfig cfg = _quest.ViewConfig;

            if (CompletedLabel != null)
            {
                // The completed label covers both Completed and Claimed, but only for quests that
                // are not archived; archived quests show ArchievedParent instead.
                CompletedLabel.SetActive(!_quest.Archieved && (_quest.Status == QuestStatus.Completed || _quest.Status == QuestStatus.Claimed));
            }

            if (FailedLabel != null)
            {
                FailedLabel.SetActive(!_quest.Archieved && _quest.Status == QuestStatus.Failed);
            }

            if (ArchievedParent != null)
            {
                ArchievedParent.SetActive(_quest.Archieved);
            }

            if (SelectedCheckbox != null)
            {
                SelectedCheckbox.isChecked = false;
            }

            if (BigAdvisorAvatar != null)
            {
                BigAdvisorAvatar.spriteName = AtlasManager.GetAdvisorPicName(cfg.Advisor);
                BigAdvisorAvatar.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(BigAdvisorAvatar, 116, 100);
            }

            if (SmallAdvisorAvatar != null)
            {
                SmallAdvisorAvatar.spriteName = AtlasManager.GetAdvisorPicName(cfg.Advisor);
            }

            Title.text = InsertQuestCellsValues(Quest, cfg.Title);
            // Unviewed quests get a yellow title; RewardTableReposition is the only place that
            // sets it back to white.
            if (!_quest.Viewed)
            {
                Title.color = Color.yellow;
            }

            // When _enterBeforeDescriptionAndTip is set, the description and the tip each start on
            // a new line.
            var description = _enterBeforeDescriptionAndTip ? "\n" : string.Empty;

            if (Description != null)
            {
                string streamDescription = InsertQuestCellsValues(Quest, cfg.Description);
                SeparateDescriptionParagraphs(streamDescription, out _shownDescription, out _shownTip);

                var changeDescriptionPanel = false;
                // With no tip, the whole text goes into the full-description panel, and the longer
                // 800-character threshold decides whether further reading is offered.
                if (string.IsNullOrEmpty(_shownTip))
                {
                    Description.text = description + _shownDescription;
                    changeDescriptionPanel = _shownDescription.Length > FullDescriptionMaxLength;
                    if (_fullDescriptionPanel != null)
                    {
                        // The scroll reset is queued for the next frame, after this frame's text
                        // update.
                        MonoBehaviourInstance.ExecuteAtNextFrame(() => _fullDescriptionPanel.ResetPosition());
                    }
                    if (FullDescriptionParent != null)
                    {
                        FullDescriptionParent.SetActive(true);
                    }
                    if (CutDescriptionParent != null)
                    {
                        CutDescriptionParent.SetActive(false);
                    }
                }
                else
                {
                    DescriptionWithTip.text = description + _shownDescription;
                    Tip.text = description + _shownTip;
                    if (FullDescriptionParent != null)
                    {
                        FullDescriptionParent.SetActive(false);
                    }
                    if (CutDescriptionParent != null)
                    {
                        CutDescriptionParent.SetActive(true);
                    }
                    // Further reading is offered if either part is too long. For example, a
                    // 350-character description with a 320-character tip shows the button because
                    // the tip exceeds 300.
                    changeDescriptionPanel = _shownDescription.Length > DescriptionWithTipMaxLength ||
                                             _shownTip.Length > TipMaxLength;
                }
                if (FurtherReadingButton != null)
                {
                    FurtherReadingButton.SetActive(changeDescriptionPanel);
                }

                if (Footer != null)
                {
                    // The footer goes 10 units below the bottom of the scaled description label.
                    // Example: label at y -50 with height 200 at scale 1 gives y = -260.
                    var y = Description.transform.localPosition.y - (Description.relativeSize.y * Description.transform.localScale.y) - 10f;

                    int addOffset = 120;//position of progress bar(s) and expiration title
                    if (_quest.ProgressbarsCount > 0 || _quest.TimeCapped)
                    {
                        addOffset += 140;
                    }
                    // The footer sits at least 120 units down, or 260 when progress bars or an
                    // expiry timer take space. With y = -260 and no bars, Mathf.Min(-120, -260)
                    // keeps -260.
                    y = Mathf.Min(-addOffset, y);
                    var pos = new Vector3(0f, y, 0f);
                    Footer.transform.localPosition = pos;

                    // The collider is 100 units taller than the footer depth and centered at half
                    // its height below the origin, so it spans from 0 down to -height. Example: y
                    // = -260 gives height 360 and center -180.
                    var newHeight = -y + 100;

                    contentCollider.size = new Vector3(
                        contentCollider.size.x,
                        newHeight,
                        contentCollider.size.z);

                    contentCollider.center = new Vector3(
                        contentCollider.center.x,
                        -newHeight / 2,
                        contentCollider.center.z);
                }
            }

            UniqueQuestName = cfg.Name;

            // On the mobile UI, a time-capped quest with three or more progress bars hides the
            // sprite picture and QuestPic and shows only the URL texture.
            var showOnlyPic = AppGlobalVariables.MobileUI && _quest.ProgressbarsCount >= 3 && _quest.TimeCapped;

            if (AssociatedPic != null)
            {
                if (showOnlyPic)
                {
                    AssociatedPic.gameObject.SetActive(false);
                    if (AssociatedPicInfoButton != null)
                    {
                        AssociatedPicInfoButton.gameObject.SetActive(false);
                    }
                    if (AssociatedPicFromURL != null)
                    {
                        AssociatedPicFromURL.gameObject.SetActive(true);
                    }
                }
                else if (cfg.AssociatedPicURL != null)
                {
                    // A configured picture URL hides the sprite and clears the texture, so no
                    // earlier image stays visible.
                    AssociatedPic.gameObject.SetActive(false);
                    if (AssociatedPicInfoButton != null)
                    {
                        AssociatedPicInfoButton.gameObject.SetActive(false);
                    }
                    if (AssociatedPicFromURL != null)
                    {
                        AssociatedPicFromURL.gameObject.SetActive(true);
                        AssociatedPicFromURL.mainTexture = null;
                    }
                }
                else
                {
                    if (AssociatedPicFromURL != null)
                    {
                        AssociatedPicFromURL.gameObject.SetActive(false);
                    }
                    if (AssociatedPicInfoButton != null)
                    {
                        AssociatedPicInfoButton.gameObject.SetActive(false);
                    }
                    AssociatedPic.gameObject.SetActive(true);
                    // Picture source in order of precedence: associated building, then science,
                    // then bullet, and otherwise the atlas and sprite names given in the config.
                    if (cfg.AssociatedBuilding != null)
                    {
                        AssociatedPic.atlas = AtlasManager.GetBuildingAtlas(cfg.AssociatedBuilding.BuildingType);
                        AssociatedPic.spriteName = AtlasManager.GetEntityPicName(cfg.AssociatedBuilding.BuildingType, true);
                    }
                    else if (cfg.AssociatedScience != null)
                    {
                        AssociatedPic.atlas = AtlasManager.GetSciencePicAtlas(cfg.AssociatedScience.Name);
                        AssociatedPic.spriteName = AtlasManager.GetSciencePicName(cfg.AssociatedScience.Name);
                    }
                    else if (cfg.AssociatedBullet != null)
                    {
                        AssociatedPic.atlas = AtlasManager.GetBulletAtlas(cfg.AssociatedBullet.BulletType);
                        AssociatedPic.spriteName = AtlasManager.GetEntityPicName(cfg.AssociatedBullet.BulletType, true);
                    }
                    else
                    {
                        AssociatedPic.atlas = AtlasManager.GetAtlasByName(cfg.AssociatedPicAtlasName);
                        AssociatedPic.spriteName = cfg.AssociatedPicName;
                    }
                }
            }

            if (QuestPic != null)
            {
                if (showOnlyPic)
                {
                    QuestPic.gameObject.SetActive(false);
                }
                else
                {
                    QuestPic.gameObject.SetActive(true);

                    // A science quest always draws the science icon from the mobile icon atlas and
                    // ignores any picture URL.
                    if (cfg.AssociatedScience != null)
                    {
                        QuestPic.Show(null, AtlasManager.GetSciencePicName(cfg.AssociatedScience.Name), "MobileIconsAtlas");
                    }
                    else
                    {
                        QuestPic.Show(cfg.AssociatedPicURL, cfg.AssociatedPicName, cfg.AssociatedPicAtlasName);
                    }
                }
            }
            if (_acceptButtonParent != null)
            {
                // The accept button shows only for quests that can be accepted to start tutorial
                // steps and are not finished.
                _acceptButtonParent.SetActive(_quest.CanAcceptToStartTutorialSteps && !_quest.IsFinished);
            }
            // Completed or acceptable quests show at most the claim button (only when Completed),
            // and the other action buttons are hidden. This branch assumes all five buttons are
            // assigned whenever ClaimRewardButton is.
            if (_quest.Status == QuestStatus.Completed || _quest.CanAcceptToStartTutorialSteps)
            {
                if (ClaimRewardButton != null)
                {
                    ClaimRewardButton.gameObject.SetActive(_quest.Status == QuestStatus.Completed);
                    CompleteNowButton.SetActive(false);
                    CustomActionButton.SetActive(false);
                    CreateBattleButton.SetActive(false);
                    RejoinBattleButton.SetActive(false);
                }
            }
            else
            {
                if (ClaimRewardButton != null)
                {
                    ClaimRewardButton.SetActive(false);

                    if (_quest.Status == QuestStatus.Started)
                    {
                        var costs = _quest.Config.GetQuestFinishOrFailNowPrice();
                        // A price made only of deuterium with quantity 0 counts as free. Example:
                        // {Deuterium: 0} hides complete-now, while {Deuterium: 0, Credits: 5} has
                        // two entries and shows it.
                        bool deuteriumOnlyCost = (costs != null &&
                                     costs.Quantities.ContainsKey(EntityType.Deuterium) &&
                                     costs.Quantities.Count == 1 && costs.GetQuantityInEntityType(EntityType.Deuterium) == 0);
                        CompleteNowButton.SetActive(costs != null && !costs.IsEmpty && !deuteriumOnlyCost);
                    }
                    else
                    {
                        CompleteNowButton.SetActive(false);
                    }

                    // The custom action button is used only by the rate-game quest, and only while
                    // that quest is started.
                    if (IsCustomActionButtonEnabled(_quest.Name) && _quest.Status == QuestStatus.Started)
                    {
                        CustomActionButtonLabel.text = GetCustomActionButtonText(_quest.Name);
                        CustomActionButton.SetActive(true);
                    }
                    else
                    {
                        CustomActionButton.SetActive(false);
                    }

                    // Battle buttons need a started quest that has data cells and a battle preset.
                    // Create shows when no battle exists yet. Rejoin shows only when the arena
                    // model still holds the quest's battle.
                    if (_quest.DataCells != null && _quest.Status == QuestStatus.Started && !string.IsNullOrEmpty(_quest.BattlePreset))
                    {
                        if (!_quest.BattleExists)
                        {
                            CreateBattleButton.SetActive(true);
                            RejoinBattleButton.SetActive(false);
                        }
                        else
                        {
                            CreateBattleButton.SetActive(false);
                            if (ArenaModel.GetQuestBattle(_quest.BattleId) != null)
                            {
                                RejoinBattleButton.SetActive(true);
                            }
                            else
                            {
                                RejoinBattleButton.SetActive(false);
                            }
                        }
                    }
                    else
                    {
                        CreateBattleButton.SetActive(false);
                        RejoinBattleButton.SetActive(false);
                    }
                }
            }

            bool completeNowButtonActive = _quest.Status == QuestStatus.Started;
            // The paid complete button is a developer tool: it shows only for started quests when
            // the client role is dev2 or higher.
            if (AppGlobalVariables.ClientRole < ClientRoleType.dev2)
            {
                completeNowButtonActive = false;
            }
            if (PaidCompleteButton != null)
            {
                PaidCompleteButton.SetActive(completeNowButtonActive);
            }

            ShowTimer();
            ShowArchievedCounts();
            ShowProgressbar();
            ShowFailingProgressbar();


            if (AssociatedPic != null)
            {
                AssociatedPic.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(AssociatedPic, 80, 80);
            }

            if (AssociatedPic != null)
            {
                AssociatedPic.MakePixelPerfect();
                NGUIUtils.ClampSpriteScaleRelatively(AssociatedPic, 80, 80);
            }


            if (_tutorialControl != null)
            {
                AstroLords.Tutorial.TutorialControl.SetTutorialControlName(_quest.Name, _tutorialControl.transform);
            }
            // Each refresh returns the reward list to its first page.
            ShowRewardAtPage(0);

            if (_centering != null)
            {
                // Centering is requested on the next frame rather than in the current one.
                MonoBehaviourInstance.ExecuteAtNextFrame(() => { _centering.Center = true; });
            }
        }

        /// <summary>
        /// Splits text at its last "[FF9933]" color tag. Example: "Build it.[FF9933]Hint[-]" gives
        /// description "Build it." and tip "[FF9933]Hint". The opening tag stays in the tip and the
        /// final "[-]" is dropped. Text without the tag has an empty tip.
        /// </summary>
        private void SeparateDescriptionParagraphs(string fullDescription, out string description, out string tip)
        {
            int start = fullDescription.LastIndexOf("[FF9933]");
            int end = fullDescription.LastIndexOf("[-]");
            if (start == -1) //there is no tip
            {
                description = fullDescription;
                tip = string.Empty;
            }
            else
            {
                description = fullDescription.Remove(start);
                // If the last "[-]" comes before the tag, the tip runs to the end of the text.
                tip = end >= start ? fullDescription.Substring(start, end - start) : fullDescription.Substring(start);
            }
        }

        /// <summary>
        /// Paging state for the reward list: the zero-based page on screen, the total number of
        /// pages, and at most six items per page.
        /// </summary>
        int _currentPage = 0;
        int _pagesCount = 0;

        [SerializeField] GameObject _nextPageBtn, _prevPageBtn;
        int _maxPerPage = 6;

        void ShowRewardAtPage(int page)
        {
            if (RewardTable == null)
                return;

            _currentPage = page;

            var rewards = _quest.GetQuestRewards();

            if (rewards != null && RewardTable != null)
            {
                // The item count covers entity quantities, card-like identifiables, an award and a
                // premium service. A base-type reward is drawn later but is not part of this
                // count.
                var rewardsCount = rewards.Entities.Quantities.Count +
                     rewards.Entities.Identifiables.Count +
                    (string.IsNullOrEmpty(rewards.Award) ? 0 : 1) +
                    (string.IsNullOrEmpty(rewards.PremiumServiceName) ? 0 : 1);

                // Example: 14 rewards give ceil(14 / 6) = 3 pages. On page 2, Mathf.Min(6, 14 -
                // 12) = 2 items, so indices 12 and 13 fall on the page.
                _pagesCount = Mathf.CeilToInt((float)rewardsCount / (float)_maxPerPage);
                rewardsCount = Mathf.Min(_maxPerPage, rewardsCount - _currentPage * _maxPerPage);


                int firstViewForPage = _currentPage * _maxPerPage;
                int lastViewForPage = firstViewForPage + rewardsCount - 1;

                AppUtils.AdjustViewsCount(RewardItems, RewardTable.gameObject, _rewardPrefab, rewardsCount, true);
                int viewNumber = 0;
                // Every reward advances viewNumber in the same fixed order (quantities,
                // identifiables, award, premium service, base type), and only those whose index
                // falls within the page's range are drawn into RewardItems. Zero quantities are
                // skipped without taking an index.
                foreach (var rewardType in rewards.Entities.Quantities.Keys)
                {
                    int amount = rewards.Entities.GetQuantityInEntityType(rewardType);
                    if (amount == 0)
                    {
                        continue;
                    }
                    if (firstViewForPage <= viewNumber && viewNumber <= lastViewForPage)
                    {
                        RewardItems[viewNumber - firstViewForPage].ShowEnumerableReward(rewardType, amount);
                    }
                    viewNumber++;

                }

                foreach (var card in rewards.Entities.Identifiables)
                {
                    if (firstViewForPage <= viewNumber && viewNumber <= lastViewForPage)
                    {
                        RewardItems[viewNumber - firstViewForPage].ShowIdentifiableReward(card);
                    }
                    viewNumber++;
                }

                if (!string.IsNullOrEmpty(rewards.Award))
                {
                    if (firstViewForPage <= viewNumber && viewNumber <= lastViewForPage)
                    {
                        RewardItems[viewNumber - firstViewForPage].ShowAchievment(rewards.Award);
                    }
                    viewNumber++;
                }

                if (!string.IsNullOrEmpty(rewards.PremiumServiceName))
                {
                    if (firstViewForPage <= viewNumber && viewNumber <= lastViewForPage)
                    {
                        RewardItems[viewNumber - firstViewForPage].ShowPremiumService(rewards.PremiumServiceName, rewards.PremiumServiceDuration, PremiumServicesConfig.Instance.Configs[rewards.PremiumServiceName].Durable);
                    }
                    viewNumber++;
                }

                if (rewards.RewardBaseType != Assets.Scripts.Clean.Configuration.BasesConfig.BaseType.NONE)
                {
                    if (firstViewForPage <= viewNumber && viewNumber <= lastViewForPage)
                    {
                        RewardItems[viewNumber - firstViewForPage].ShowAsteroidReward(rewards.RewardBaseType);
                    }
                    viewNumber++;
                }
            }
            else
            {
                _pagesCount = 0;
            }
            // The table is repositioned both now and again after a short delay.
            RewardTable.RepositionAfterSmallDelay();
            RewardTable.Reposition();
            
            if (_nextPageBtn != null && _prevPageBtn != null)
            {
                // Next shows only before the last page and previous only after the first; with no
                // rewards both are hidden.
                _nextPageBtn.SetActive(_currentPage < _pagesCount - 1);
                _prevPageBtn.SetActive(_currentPage >= 1);
            }
        }

        /// <summary>
        /// No bounds check is done here; paging stays in range only because the page buttons are
        /// hidden at the ends.
        /// </summary>
        public void NextPage(GameObject sender)
        {
            ShowRewardAtPage(_currentPage + 1);
        }

        public void PrevPage(GameObject sender)
        {
         ShowRewardAtPage(_currentPage - 1);

        }

        public void DebugMakeComplete()
        {
            QuestsController.Instance.SendDebugMakeCompleteRequest(_quest.Id);
        }

        
        /// <summary>
        /// Asks for confirmation with the quest's finish-or-fail-now price; OnFinishNowConfirmed
        /// receives the answer.
        /// </summary>
        public void OnFinishNowPressed()
        {
            var headingMessage = AstroLordsLocalization.getValue("QUESTS_COMPLETE_NOW_QUESTION");
            SpendingConfirmationPopup.Show(OnFinishNowConfirmed, headingMessage, _quest.Config.GetQuestFinishOrFailNowPrice());
        }

        public void OnFinishNowConfirmed(bool confirmed)
        {
            if (!confirmed)
            {
                return;
            }
            // The request says whether deuterium is involved, based on whether the config has a
            // finish-now deuterium price.
            bool deuteriumNeeded = _quest.Config.GetQuestFinishNowDeuteriumPrice() != null;
            QuestsController.Instance.SendCompleteNow(_quest.Id, deuteriumNeeded);
        }

        public void OnClaimPressed()
        {
            // Claiming opens the reward popup unless the reward contains a service that applies to
            // a general and the player has no generals.
            if (!ClaimingImpossibleNoGeneralsForPremiumService())
            {
                ShowRewardWindow(_quest.Id);
            }
            else
            {
                PopUpController.Instance.showAlertWithMessageKey("QUESTS_CANT_CLAIM_REWARD_NO_GENERAL_FOR_PREMIUM");
            }
        }

        public void OnCreateBattlePressed()
        {
            // Checks run in order: every captain low on minibots, then no general at base, then a
            // battle is created only if none exists. An empty lord list fails the first check.
            if (AllCaptainsLowOnMinibots())
            {
                PopUpController.Instance.showAlertWithMessageKey(AppGlobalConstants.ErrorCodes.NotEnoughMinibotsInShip);
                return;
            }
            if (CheckForBusyGenerals())
            {
                PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
                return;
            }
            if (!_quest.BattleExists)
            {
                ArenaController.CreateBattle(_quest.Id, ResponceForCreateBattleFromCard);
            }
        }

        /// <summary>
        /// Returns false as soon as one lord is not low on minibots; an empty list returns true.
        /// </summary>
        private bool AllCaptainsLowOnMinibots()
        {
            foreach (var general in PlayerModel.CurrPlayer.OwnLords)
            {
                if (!general.IsLowOnMinibots)
                {
                    return false;
                }
            }
            return true;
        }

        public void OnRejoinBattlePressed()
        {
            if (CheckForBusyGenerals())
            {
                PopUpController.Instance.showAlertWithMessageKey("ALL_IS_GENERALS_BUSY");
                return;
            }
            // The waiting popup stays open until ResponceForCreateBattleFromCard hides it on
            // failure.
            if (_quest.BattleExists)
            {
                WaitingTimerPopup.Show();
                ArenaController.JoinBattle(_quest.BattleId, ResponceForCreateBattleFromCard);
            }
        }
        /// <summary>
        /// Refreshes the card so the battle buttons reflect the result, then hides the waiting
        /// popup on failure or opens the battle lobby on success.
        /// </summary>
        void ResponceForCreateBattleFromCard(bool success)
        {
            UpdateData(null);
            if (!success)
            {
                WaitingTimerPopup.Hide();
            }
            else
            {
                LoadArenaLobby();
            }
        }

        void LoadArenaLobby()
        {
            BattleLobbyView.ShowFromPresetBattle();
        }

        /// <summary>
        /// Returns true when no lord is positioned at a base, including when the player has no
        /// lords.
        /// </summary>
        private bool CheckForBusyGenerals()
        {
            bool noFreeGenerals = true;
            foreach (var lord in PlayerModel.CurrPlayer.OwnLords)
            {
                if (lord.position.Type == BaseLordLocation.LordsPositionType.BASE)
                {
                    noFreeGenerals = false;
                }
            }
            return noFreeGenerals;
        }

        /// <summary>
        /// Returns true only when the reward's premium service includes at least one sub-service of
        /// type APPLYABLE_ON_GENERAL and GeneralsCount is 0.
        /// </summary>
        private bool ClaimingImpossibleNoGeneralsForPremiumService()
        {
            string premiumService = Quest.GetQuestRewards().PremiumServiceName;
            if (string.IsNullOrEmpty(premiumService))
            {
                return false;
            }
            bool generalNeeded = false;
            foreach (var subService in PremiumServicesConfig.GetAllServicesInService(premiumService))
            {
                if (PremiumServicesConfig.Instance.Configs[subService].Type == PremiumServicesConfig.PremiumServiceType.APPLYABLE_ON_GENERAL)
                {
                    generalNeeded = true;
                }
            }
            if (!generalNeeded)
            {
                return false;
            }
            if (PlayerModel.CurrPlayer.GeneralsCount == 0)
            {
                return true;
            }
            return false;
        }

        private bool IsCustomActionButtonEnabled(string questName)
        {
            return questName == QuestsConfig.RateGame;
        }

        private string GetCustomActionButtonText(string questName)
        {
            if (questName == QuestsConfig.RateGame)
            {
                return AstroLordsLocalization.getValue("MISSIONS_RATE_GAME_TITLE");
            }
            return string.Empty;
        }

        public void OnCustomButtonPressed()
        {
            if (_quest.Name == QuestsConfig.RateGame)
            {
                // The quest Id is read before the quests window is closed and then passed to the
                // rate-game controller.
                var questId = _quest.Id;
                EventsQuestsView.Instance.OnClosePressed();
                RateGameController.Instance.GoToAppStore(questId);
            }
        }

        /// <summary>
        /// Looks the quest up by Id and does nothing unless it exists and is Completed; the popup
        /// sound plays only when both the sound and game controllers exist.
        /// </summary>
        public static void ShowRewardWindow(long questId)
        {
            var quest = QuestsModel.Instance.GetQuestById(questId);
            if (quest == null || quest.Status != QuestStatus.Completed)
            {
                Debug.Log("QuestView.ShowRewardWindow error");
                return;
            }

            if ((SoundController.Instance != null) && (GameController.Instance != null))
            {
                SoundController.Instance.PlayGameSound(GameController.Instance.transform.position, SoundModel.SoundTypes.popup_take_award );
            }

            QuestRewardInfoPopup.Show(quest);
        }

        public void OnQuestToggleClicked(bool questChecked)
        {
            if (_quest != null)
            {
                // A toggle click always enqueues a viewed request, whatever _makeViewed is set to.
                QuestsController.Instance.EnqueueQuestViewedRequest(_quest.Id);
            }

            QuestsTabViewObject.OnQuestToggleClicked(this);
        }

        /// <summary>
        /// Tracks whether the card is expanded, so OpenTween and CloseTween act only on a state
        /// change.
        /// </summary>
        private bool _tweenOpened;

        public void OpenTween()
        {
            if (_tweenOpened)
                return;

            // Opening is done by simulating a click on the toggle through Unity's SendMessage.
            UiToggle.SendMessage("OnClick");
            _tweenOpened = true;
        }

        public void CloseTween()
        {
            if (!_tweenOpened)
                return;

            if (_radioButtonHandler != null)
            {
                // Closing unchecks the radio button without a click; if no handler is assigned,
                // only the flag is cleared.
                _radioButtonHandler.SetCheckProgramatically(false);
            }
            _tweenOpened = false;
        }

        public void RewardTableReposition()
        {
            // Flags the reward table and, if present, the parent table for layout. It also turns
            // the title white, undoing the unviewed yellow set in UpdateData.
            RewardTable.repositionNow = true;

            if (transform.parent.GetComponent<UITable>() != null)
            {
                transform.parent.GetComponent<UITable>().repositionNow = true;
            }
            Title.color = Color.white;
        }


        public void OnAcceptPressed()
        {
            EventsQuestsView.Instance.OnClosePressed();
            // The quests window closes first; the accept request is sent only if the quest can
            // still be accepted.
            if (_quest.CanAcceptToStartTutorialSteps)
            {
                QuestsController.Instance.AcceptQuest(_quest.Id);
            }
        }

        private void OnEnable()
        {
            if (Tweener != null)
            {
                Tweener.SetActive(false);
                // Each enable starts with the expanding tweener hidden and collapsed to zero
                // height. The reward prefab template is hidden so it never shows among its clones.
                Tweener.transform.localScale = new Vector3(
                    Tweener.transform.localScale.x,
                    0,
                    Tweener.transform.localScale.z);
            }
            if (_rewardPrefab != null)
            {
                _rewardPrefab.gameObject.SetActive(false);
            }
            // Restores the observer registration dropped in OnDisable, so an enabled view receives
            // quest updates again.
            if (_quest != null)
            {
                _quest.AddObserver(this);
            }
        }

        /// <summary>
        /// Runs every frame; UpdateTimer redraws the labels only when the whole-second value
        /// changes.
        /// </summary>
        private void Update()
        {
            UpdateTimer();
        }

        private void ShowArchievedCounts()
        {
            if (_archievedCounts == null)
            {
                return;
            }
            // Archived quests show their claimed and failed counts. Example: 3 claimed and 0
            // failed shows only the completed line, while 3 and 2 show both lines separated by a
            // newline.
            if (_quest.Archieved)
            {
                _archievedCounts.gameObject.SetActive(true);

                string completedText;
                if (_quest.ClaimedCount > 0)
                {
                    completedText = string.Format("[12CC26]{0}[-]:{1}", AstroLordsLocalization.getValue("MISSIONS_COMPLETED_TITLE"), _quest.ClaimedCount);
                }
                else
                {
                    completedText = string.Empty;
                }

                string failedText;
                if (_quest.FailedCount > 0)
                {
                    failedText = string.Format("[E81747]{0}[-]:{1}", AstroLordsLocalization.getValue("MISSIONS_FAILED_TITLE"), _quest.FailedCount);
                }
                else
                {
                    failedText = string.Empty;
                }

                if (completedText == string.Empty)
                {
                    _archievedCounts.text = failedText;
                }
                else if (failedText == string.Empty)
                {
                    _archievedCounts.text = completedText;
                }
                else
                {
                    _archievedCounts.text = completedText + "\n" + failedText;
                }
            }
            else
            {
                _archievedCounts.gameObject.SetActive(false);
            }
        }

        private void ShowTimer()
        {
            // The timer shows only for quests that are not archived, are time-capped, and are
            // Started or Prestarted.
            if (_quest.Archieved || !_quest.TimeCapped ||
                (_quest.Status != QuestStatus.Started && _quest.Status != QuestStatus.Prestarted))
            {
                if (_timerParent != null)
                {
                    _timerParent.SetActive(false);
                }
                if (_timer2 != null)
                {
                    _timer2.gameObject.SetActive(false);
                }
                return;
            }

            if (_timerParent != null)
            {
                _timerParent.SetActive(true);
            }
            if (_timer2 != null)
            {
                _timer2.gameObject.SetActive(true);
            }
            UpdateTimer();
        }

        private void UpdateTimer()
        {
            if (_quest == null)
            {
                return;
            }
            if (!_quest.TimeCapped || (_quest.Status != QuestStatus.Started && _quest.Status != QuestStatus.Prestarted))
            {
                return;
            }

            // The tick difference is divided by 1000 to get whole seconds and clamped at 0 once
            // expired or archived. Example: a difference of 65500 gives 65.
            var secondsLeft = (_quest.ExpirationTime - AppGlobalVariables.ServerTick)/1000;
            if (secondsLeft < 0 || _quest.Archieved)
            {
                secondsLeft = 0;
            }
            // The last second drawn is cached, so the labels are rewritten at most once per second
            // change rather than every frame.
            if (_prevSecondsLeft == secondsLeft)
            {
                return;
            }
            if (_timer != null)
            {
                _timer.text = ClassExtensions.ToDayHourMinutesSecondsString(
                    _quest.ExpirationTime - AppGlobalVariables.ServerTick);
            }
            if (_timer2 != null)
            {
                _timer2.text = ClassExtensions.ToDayHourMinutesSecondsString(
                    _quest.ExpirationTime - AppGlobalVariables.ServerTick);
            }
            _prevSecondsLeft = secondsLeft;
        }

        [SerializeField] private UILabel _archievedCounts;
        [SerializeField] private GameObject _timerParent;
        [SerializeField] private UILabel _timer;
        [SerializeField] private UILabel _timer2;
        /// <summary>
        /// Whole seconds left at the last timer redraw.
        /// </summary>
        private long _prevSecondsLeft;

        [SerializeField] private UITable _progressbarTable;
        [SerializeField] private List<ProgressbarView> _progessbars;
        [SerializeField] private ProgressbarView _failingProgessbar;

        private void ShowProgressbar()
        {
            if (_progessbars == null || _progessbars.Count == 0)
            {
                return;
            }
            var i = 0;
            // Bars beyond the quest's ProgressbarsCount are disabled. ProgressbarsCount must not
            // exceed the number of serialized bars, or the indexing throws.
            for (; i < _quest.ProgressbarsCount; i++)
            {
                _progessbars[i].Init(_quest.GetProgressbarValue(i), _quest.GetProgressbarMaxValue(i),
                    _quest.GetProgressbarEntity(i), _quest.GetProgressbarTitle(i));
            }
            for (; i < _progessbars.Count; i++)
            {
                _progessbars[i].Disable();
            }
            if (_progressbarTable != null)
            {
                _progressbarTable.RepositionAfterSmallDelay();
            }
        }

        private void ShowFailingProgressbar()
        {
            if (_failingProgessbar == null)
            {
                return;
            }
            // The failing bar has no entity icon (EntityType.None) and is disabled when the quest
            // has no failing progress.
            if (_quest.HasFailingProgressbar)
            {
                _failingProgessbar.Init(_quest.FailingProgressbarValue, _quest.FailingProgressbarMaxValue, EntityType.None,
                    _quest.FailingProgressbarTitle);
            }
            else
            {
                _failingProgessbar.Disable();
            }
        }

        public void OnDetailsPressed()
        {
            EventsQuestsView.Instance.OnQuestDetailsPressed(_quest);
        }

        public void OnShowDescription()
        {
            // Sends the full description, with data-cell placeholders filled, to the details view;
            // it is not split into description and tip here.
            var description = InsertQuestCellsValues(Quest, Quest.ViewConfig.Description);
            EventsQuestsView.Instance.OnTextDetailsPressed(description, _quest);
        }

        public void SetAcceptButton()
        {
            // Forces the accept button on and hides every action button except claim, which shows
            // only for Completed quests; like UpdateData, this assumes the other buttons are
            // assigned when ClaimRewardButton is.
            _acceptButtonParent.SetActive(true);
            if (ClaimRewardButton != null)
            {
                ClaimRewardButton.gameObject.SetActive(_quest.Status == QuestStatus.Completed);
                CompleteNowButton.SetActive(false);
                CustomActionButton.SetActive(false);
                CreateBattleButton.SetActive(false);
                RejoinBattleButton.SetActive(false);
            }
        }
    }
}
