/*
 * Keeps a support mission row in step with its mission data. Data changes toggle the finished
 * checkbox and the return, delete and result objects. A handler subscribed in Init to a
 * once-a-second timer refreshes the countdown label. Dealloc removes that handler, so the timer
 * stops calling into a released view.
 */
using Assets.Scripts.AstroLords.Config;
using Assets.Scripts.Utilities;
using System;
using AstroLords.Domain.Missions;
using AstroLords.Domain.Base;
using UnityEngine;

namespace AstroLords.UI.Missions
{
    public class SupportMissionInProgressObserver : BaseRecursiveDataTypeObserverBehaviour<SupportMissionInfo>
    {
        [SerializeField]
        private UILabel _timeLeft;
        [SerializeField]
        private GameObject _returnButton;
        [SerializeField]
        private GameObject _deleteButton;
        [SerializeField]
        private GameObject _resultObject;
        [SerializeField]
        private GameObject _checkbox;
        public override void Init()
        {
            SingleTimer.Instance.OnceASecond += OnUpdate;
            base.Init();
        }

        public override void Dealloc()
        {
            _timeLeft = null;
            SingleTimer.Instance.OnceASecond -= OnUpdate;
            base.Dealloc();
        }

        protected override void DataHasChanged(string key, SupportMissionInfo data)
        {
            base.DataHasChanged(key, data);

            SetValueToListener(data, gameObject);

            GameObjectUtils.setActive(_checkbox, data.IsFinished);
            // The return button appears only for the player's own missions that are away or
            // staying at the destination. Finished or foreign missions hide it.
            var isVisibleReturnButton = (data.status == SupportStatus.MOVING_TO_DESTINATION || data.status == (SupportStatus.STAY_AT_DESTINATION)) && data.accessory == MissionAccessory.OWN;
            _returnButton.SetActive(isVisibleReturnButton);

            if (data.status == SupportStatus.FINISHED)
            {
                _timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
            }
            // The delete and result objects are optional in the prefab, so each is touched only
            // when it is assigned.
            if (_deleteButton != null)
            {
                GameObjectUtils.setActive(_deleteButton, data.status == SupportStatus.FINISHED);
            }
            if (_resultObject != null)
            {
                GameObjectUtils.setActive(_resultObject, data.result != null);
            }
        }

        private void OnUpdate()
        {
            if (GetData == null) { return; }
            if (GetData.status == SupportStatus.FINISHED)
            {
                _timeLeft.text = AstroLordsLocalization.getValue("MISSION_FINISHED");
            }
            if (GetData.isInProgress)
            {
                // The label is rewritten only before the next update time; after that it keeps its
                // last text until the data changes. The shown value is the gap from ShownTime to
                // arrival, added to an empty DateTime so that it formats as a duration.
                if(AppUtils.serverTick < GetData.nextUpdateDate)
                {
                    _timeLeft.text = DateUtils.getTimeDate(((new System.DateTime()).Add(DateUtils.Substract(AppUtils.dateByTimestamp(GetData.arrivalDate), AppGlobalVariables.ShownTime))));
                }
            }
        }
    }
}
