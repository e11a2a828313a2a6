/*
 * The display strategy while the Oort cloud screen is open: choosing a base selects it on the
 * cloud (OnBaseSelected) instead of opening it, and the strategy keeps how near the camera is
 * (oortDistanceState) and the relationship chosen in the relationships list.
 */
using System;
using AstroLords.Base;
using AstroLords.Domain.Base;
using AstroLords.Domain.Diplomacy;
using AstroLords.OortCloud;
using AstroLords.Player;

namespace AstroLords.UI
{
    public class OortUIStrategy : BaseUIStrategy
    {
        /// <summary>
        /// Called with the previous and the new state when the camera distance state changes.
        /// </summary>
        public static Action<OortDistanceState, OortDistanceState> OnOortDistanceStateChanged;

        public static event Action<BaseInfo> OnBaseSelected;

        /// <summary>
        /// For the Oort screen to learn that the cloud is being left.
        /// </summary>
        public static event Action OnCloseOort;

        private DiplomacyRelationInfo _relationship;

        public OortUIStrategy()
        {
            oortDistanceState = OortDistanceState.ShowOort;
        }

        public OortDistanceState oortDistanceState { get; set; }

        public override DiplomacyRelationInfo relationship
        {
            get { return _relationship; }
            set { _relationship = value; }
        }

        public override void selectBase(BaseInfo baseInfo)
        {
            if (OnBaseSelected != null)
            {
                OnBaseSelected(baseInfo);
            }
        }

        /// <summary>
        /// Marks the base as the chosen asteroid in the asteroids panel.
        /// </summary>
        public void selectBaseOnAsteroidsPanel(DiplomacyBaseInfo baseInfo)
        {
            if (baseInfo == null || baseInfo.relationship == null)
            {
                return;
            }
            string owner = baseInfo.relationship.userName;
            var asteroid = new OortAsteroidModel(OortAsteroidModel.GetAsteroidType(PlayerModel.GetPlayerAddIfNotExists(owner)), owner, baseInfo.id, string.Empty);
            AsteroidSelectionPanelView.SetSelectedEntity(asteroid);
        }
    }
}
