/*
 * Fills one news row from an event model. UpdateView sets the date and the optional title for any
 * event. For an incoming robbery, UpdateRobberyView also fills the robbed base, the robbing
 * player's avatar, the shell total and a table of the other robbed entities. The robbery model
 * kept in _eventModel and the two containers built during the update are state shared with the
 * button handlers, so UpdateView must run before OnShellsPressed, OnPlayReplayPressed,
 * OnCounterAttackClick or OnDetailsPressed. Shells are split off into their own container, so they
 * appear only as a count that opens a popup, while every other entity type is listed inline.
 */
using AstroLords.Domain.Events;
using AstroLords.Player;
using AstroLords.Shop;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Clean.Configuration;

namespace AstroLords.News
{
    public class EventItemView : MonoBehaviour
    {
        [SerializeField]
        UILabel _date;

        /// <summary>
        /// Holds the last model passed to UpdateView; each button handler casts it back to
        /// IncomingRobberyEventInfo.
        /// </summary>
        BaseEventInfo _eventModel;

        [SerializeField]
        UILabel _title;

        [SerializeField]
        AvatarView _attacker;

        [SerializeField]
        UISprite _robbedAsterIco;

        [SerializeField]
        UILabel _robbedAsterName;

        [SerializeField]
        GameObject _robberySuccess;

        [SerializeField]
        GameObject _robberyFail;

        [SerializeField]
        UILabel _robbedShells;

        [SerializeField]
        EntityContainerItemView _robbedEntityPrefab;

        [SerializeField]
        UITable _robbedEntitiesTable;
        /// <summary>
        /// Pool of rows for the robbed-entities table, kept between updates so
        /// AppUtils.AdjustViewsCount can resize the same list.
        /// </summary>
        List<EntityContainerItemView> _shownRobbedEntities = new List<EntityContainerItemView>();

        /// <summary>
        /// Both containers are built anew on each robbery update. Shell types go to the first,
        /// which OnShellsPressed opens; all other types go to the second, which feeds the table.
        /// </summary>
        AstroLords.Domain.EntityContainer _robbedShellsContainer;
        AstroLords.Domain.EntityContainer _robbedNotShellsContainer;

        [SerializeField]
        WaitingArrowWithBlackout _replayWaiting;

        public void UpdateView(BaseEventInfo eventModel)
        {
            _eventModel = eventModel;

            _date.text = _eventModel.time.ToDateTimeString();

            AstroLords.Quests.QuestViewConfig localizationInfo = eventModel.GetLocalizationInfo();

            // The title label is optional in the prefab, so the null check lets layouts without it
            // reuse this view.
            if (_title != null)
            {
                _title.text = localizationInfo.Title;
            }

            // Only incoming robberies get the extra layout; other event types show just the date
            // and title.
            IncomingRobberyEventInfo robbery = _eventModel as IncomingRobberyEventInfo;
            if (robbery != null)
            {
                UpdateRobberyView(robbery);
            }
        }

        private void UpdateRobberyView(IncomingRobberyEventInfo robbery)
        {
            _attacker.SetUser(robbery.username);
            long baseId = PlayerModel.CurrPlayer.GetBaseIdByName(robbery.baseName);
            // -1 marks a base name the current player does not own. In that case the icon uses
            // BaseType.NONE and no base model is fetched.
            BasesConfig.BaseType baseType = baseId != -1 ? PlayerModel.CurrPlayer.GetBaseModel(baseId).Type : BasesConfig.BaseType.NONE;

            if (_robbedAsterIco != null)
            {
                _robbedAsterIco.spriteName = AtlasManager.GetBaseIconPicName(baseType);
            }

            if (_robbedAsterName != null)
            {
                _robbedAsterName.text = robbery.baseName;
            }

            _robberySuccess.SetActive(!robbery.isWin);
            _robberyFail.SetActive(robbery.isWin);

            // The label shows the category sum of shells, or 0 when the robbery carries no robbed
            // container.
            _robbedShells.text = robbery.robbed != null ? robbery.robbed.GetQuantityByCategory(EntityCategory.Shell).ToString() : "0";
            _robbedShellsContainer = new AstroLords.Domain.EntityContainer(false);
            _robbedNotShellsContainer = new AstroLords.Domain.EntityContainer(false);

            // Each quantity goes to exactly one of the two containers, chosen by its category. For
            // example, one shell type plus one other entity type gives a shells container with one
            // entry and a table with one row.
            if (robbery.robbed != null)
            {
                foreach (KeyValuePair<EntityType, int> entity in robbery.robbed.Quantities)
                {
                    if (Entity.EntityTypeToCategory(entity.Key) == EntityCategory.Shell)
                    {
                        _robbedShellsContainer.Add(entity.Key, entity.Value);
                    }
                    else
                    {
                        _robbedNotShellsContainer.Add(entity.Key, entity.Value);
                    }
                }
            }

            // The prefab is only a template for AdjustViewsCount, so it stays hidden and does not
            // show up as an extra row.
            _robbedEntityPrefab.gameObject.SetActive(false);
            // Resizes the pool to one view per non-shell entity type. The loop below then fills
            // views by index, which relies on the pool size matching Quantities.Count.
            AppUtils.AdjustViewsCount(_shownRobbedEntities, _robbedEntitiesTable.gameObject, _robbedEntityPrefab, _robbedNotShellsContainer.Quantities.Count, enable : true);

            int entityInd = 0;
            foreach (KeyValuePair<EntityType, int> entity in _robbedNotShellsContainer.Quantities)
            {
                _shownRobbedEntities[entityInd].Show(entity.Key, entity.Value);
                entityInd++;
            }
            // The table layout is redone after rows were added, hidden or refilled.
            _robbedEntitiesTable.RepositionAfterSmallDelay();
        }

        public void OnShellsPressed()
        {
            // Shows the shell container; tapping an entry opens the weapon info popup for that
            // type with the current player's id.
            EntityContainerView.Show(_robbedShellsContainer, presedItem => WeaponInfoPopup.Show(presedItem.Type, -1, -1, -1, false, PlayerModel.CurrPlayer.Id));
        }
        
        public void OnPlayReplayPressed()
        {
            // The waiting overlay stays up until the replay request answers. The callback hides it
            // whatever the success flag is.
            _replayWaiting.ShowWaiting();

            IncomingRobberyEventInfo model = _eventModel as IncomingRobberyEventInfo;
            global::Battle.BattleRepeatController.Instance.PlayBattleRepeatRequest(model.battleId, string.Empty, success =>
                {
                _replayWaiting.Hide();
                });
        }

        public void OnCounterAttackClick() {
            IncomingRobberyEventInfo model = _eventModel as IncomingRobberyEventInfo;
            NewsView.ShowCounterAttack(model.username);
        }

        public void OnDetailsPressed() {
            IncomingRobberyEventInfo model = _eventModel as IncomingRobberyEventInfo;

            AstroLords.Domain.Missions.RobberyMissionInfo robberyMission = null;
            // Searches the player's missions for the robbery mission whose result has the same
            // battle id as this event; missions without a result are skipped.
            foreach (Domain.Missions.MissionInfo mission in PlayerModel.CurrPlayer.Missions.getMissions) {
                Domain.Missions.RobberyMissionInfo currRobberyMission = mission as Domain.Missions.RobberyMissionInfo;
                if (currRobberyMission == null || currRobberyMission.result == null) { 
                    continue;
                }

                if (currRobberyMission.result.battleId != model.battleId) { 
                    continue;
                }

                robberyMission = currRobberyMission;
                break;
            }

            if (robberyMission == null) {
                // When no robbery mission carries this battle id, an alert keyed
                // MISSION_DOESNT_EXIST is shown instead of the missions popup.
                PopUpController.Instance.showAlertWithMessageKey("MISSION_DOESNT_EXIST");
            } else {
                MissionsPopup.Show(robberyMission);
            }
        }
    }
}
