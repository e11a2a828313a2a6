/*
 * The panel that names the asteroid the player works with, and its place among the shown
 * player's asteroids ("2/3"). That is the shown base, or, in the Oort cloud, the asteroid chosen
 * there as the source of a mission. Model changes refresh it through UpdateAsteroidSelectionPanel.
 * A click on it opens the asteroid's popup; its arrows select the next or previous base.
 */
using AstroLords.OortCloud;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Base
{
    public class AsteroidSelectionPanelView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UILabel _indexLabel;

        private static AsteroidSelectionPanelView _instance;
        private static OortAsteroidModel _selectedEntity;

        public static void UpdateAsteroidSelectionPanel()
        {
            if (_instance != null)
            {
                _instance.Show();
            }
        }

        public static void SetSelectedEntity(OortAsteroidModel entity)
        {
            _selectedEntity = entity;
            UpdateAsteroidSelectionPanel();
        }

        private void Awake()
        {
            _instance = this;
        }

        private void OnEnable()
        {
            Show();
        }

        private void OnClick()
        {
            AstroLords.Buildings.View.AsteroidPopup.Show();
        }

        public void OnNextPressed()
        {
            Assets.Scripts.Base.Logic.BaseModel.SelectBase(BaseView2.ShownPlayer.GetBaseIdByIndex((BaseView2.ShownBase.Index + 1) % BaseView2.ShownPlayer.BasesCount));
        }

        public void OnPreviousPressed()
        {
            Assets.Scripts.Base.Logic.BaseModel.SelectBase(BaseView2.ShownPlayer.GetBaseIdByIndex((BaseView2.ShownPlayer.BasesCount + BaseView2.ShownBase.Index - 1) % BaseView2.ShownPlayer.BasesCount));
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
                _selectedEntity = null;
            }
        }

        private void Show()
        {
            IReadonlyBaseModel selected = GetSelectedBase();
            if (selected == null)
            {
                return;
            }
            if (_nameLabel != null)
            {
                _nameLabel.text = selected.Name;
            }
            if (_indexLabel != null)
            {
                _indexLabel.text = string.Format("{0}/{1}", selected.Index + 1, BaseView2.ShownPlayer.BasesCount);
            }
        }

        private static IReadonlyBaseModel GetSelectedBase()
        {
            PlayerModel player = BaseView2.ShownPlayer;
            if (player == null)
            {
                return null;
            }
            if (_selectedEntity != null)
            {
                foreach (IReadonlyBaseModel model in player.Bases)
                {
                    if (model.OortModel == _selectedEntity)
                    {
                        return model;
                    }
                }
            }
            return BaseView2.ShownBase;
        }
    }
}
