/*
 * Binds SendExplorersPopUpData to the explorer popup. On the first data change after the popup is
 * enabled, it asks MissionPriceCalculator for normal and accelerated travel, stores both arrival
 * times on the data and pushes the update. The slider buttons and the text field change the pilot
 * count through the data's clamped setter. Sending either creates the exploration directly or, for
 * acceleration, first shows a deuterium confirmation whose accept handler creates the accelerated
 * mission. A waiting overlay covers each request until the server callback hides it.
 */
using AstroLords.Player;
using AstroLords.Domain.Missions;
using AstroLords.Configs;
using AstroLords.UI.Premium;

namespace AstroLords.UI.Missions
{
    using Base;

    using Configs;

    using UnityEngine;

    public class SendExplorersPopUpDataBehaviour : BaseRecursiveDataTypeObserverBehaviour<SendExplorersPopUpData>
    {
        [SerializeField]
        private UILabel _sourceName;

        [SerializeField]
        private UIInput _pilotsInput;

        [SerializeField]
        private WaitingArrowWithBlackout _createMissionWaiting;

        [SerializeField]
        private WaitingArrowWithBlackout _teleportMissionWaiting;

        private bool _isSendingTravellingTime;

        protected override void DataHasChanged(string key, SendExplorersPopUpData data)
        {
            base.DataHasChanged(key, data);

            SetValueToListener(data, this.gameObject);

            // Travel times are computed once per enable. The flag is set before UpdateData below,
            // so later data changes only refresh listeners until OnEnable clears it.
            if(_isSendingTravellingTime)
            {
                return;
            }

            _isSendingTravellingTime = true;

            long timeLeft;
            long microchipsConsumptionMultiplier;
            // The same request is made twice, differing only in the acceleration flag. Only the
            // returned times are used, converted to dates for the two arrival fields.
            MissionPriceCalculator.GetMissionPrice(data._baseId, new OortLocationModel(0f, 0f), MissionType.EXPLORATION, null, false, out timeLeft, out microchipsConsumptionMultiplier);

            long fastTimeLeft;
            long fastMicrochipsConsumptionMultiplier;
            MissionPriceCalculator.GetMissionPrice(data._baseId, new OortLocationModel(0f, 0f), MissionType.EXPLORATION, null, true, out fastTimeLeft, out fastMicrochipsConsumptionMultiplier);

            GetData.acceleratedArrivalDateTime = fastTimeLeft.dateByTimestampWithoutZone();
            GetData.arrivalDateTime = timeLeft.dateByTimestampWithoutZone();
            UpdateData();

            _teleportMissionWaiting.Hide();
            _createMissionWaiting.Hide();

            _sourceName.text = PlayerModel.CurrPlayer.GetBaseModel(data._baseId).Name;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            _isSendingTravellingTime = false;
        }

        public void onSendPilotsPopUpClick()
        {
            // The setter clamps the parsed count to the pilots on the base.
            int num;
            if(int.TryParse(_pilotsInput.label.text, out num))
            {
                GetData.sentPilots = num;
            }
            createMission(GetData, false);
        }

        public void onTeleportPilotsPopUpClick()
        {
            OneTimePremiumPopUpData premium = ConfigController.Instance.getConfig<MissionConfig>().accelerateMissionPremiumService(MissionType.EXPLORATION, GetData, this.gameObject);
            SpendingConfirmationPopup.Show(confirmed =>
            {
                if (confirmed)
                {
                    onOneTimePremiumAcceptClick(premium);
                }
            }, AstroLordsLocalization.getValue("ACCELERATE_MISSION"), premium.deuterium, CurrencyType.DEUTERIUM);
        }

        public void onOneTimePremiumAcceptClick(OneTimePremiumPopUpData data)
        {
            // The confirmation may carry other data types; only explorer data is handled. The
            // confirmation has closed itself.
            if(!(data.data is SendExplorersPopUpData))
            {
                return;
            }

            createMission(data.data as SendExplorersPopUpData, true);
        }

        public void onOneTimePremiumCancelClick(OneTimePremiumPopUpData data)
        {
            PopUpController.Instance.closePopup();
        }

        public void OnSliderIncrease()
        {
            if(GetData == null)
            {
                return;
            }
            // The setter's clamp stops the count at the base's pilot total, and at 0 when
            // decreasing.
            GetData.sentPilots++;
            UpdateData();
        }

        public void OnSliderDecrease()
        {
            if(GetData == null)
            {
                return;
            }
            GetData.sentPilots--;
            UpdateData();
        }

        public void OnSendPilotsInput(string pilotsCount)
        {
            int num = 0;
            if(int.TryParse(pilotsCount, out num))
            {
                GetData.sentPilots = num;
                UpdateData();
            }
            // Rewritten even when parsing fails, so the field always shows the stored, clamped
            // value; typing 500 with 120 pilots shows 120.
            _pilotsInput.text = GetData.sentPilots.ToString();
        }

        public void OnPilotsInputChanged()
        {
            int num;
            if(!int.TryParse(_pilotsInput.text, out num))
            {
                return;
            }
            // Unlike OnSendPilotsInput, this leaves the field text as typed.
            GetData.sentPilots = num;
            UpdateData();
        }

        private void createMission(SendExplorersPopUpData data, bool isAccelerated)
        {
            if(isAccelerated)
            {
                _teleportMissionWaiting.ShowWaiting();
            }
            else
            {
                _createMissionWaiting.ShowWaiting();
            }
            // The callback hides both overlays whatever the outcome. A null mission leaves the
            // popup open. On success the popup closes on both paths.
            PlayerModel.CurrPlayer.Missions.createExploration(data._baseId, data.sentPilots, isAccelerated, data.sector.id, mission =>
            {
                _createMissionWaiting.Hide();
                _teleportMissionWaiting.Hide();
                if(mission != null)
                {
                    PopUpController.Instance.closePopup();
                }
            });
        }
    }
}
