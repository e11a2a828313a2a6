/*
 * Opens a tutorial popup of a chosen kind and fills its title and body from localization keys. The
 * static Show picks a prefab path for the popup type, asks PopUpController to show it, then
 * initializes the spawned view. A static flag blocks a second popup until OnPopupClosed clears it.
 * Closing also goes through PopUpController.
 */
using UnityEngine;
using AstroLords.Player;

namespace AstroLords.Tutorial
{
    public class TutorialPopupView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _title;

        [SerializeField]
        private UILabel _text;

        [SerializeField]
        private UIDraggablePanel _panel;

        /// <summary>
        /// Shared by all instances; while it is true, Show returns without opening anything.
        /// </summary>
        private static bool _popupOpened = false;

        public static void Show(TutorialShowPopupStep.TutorialPopupType type, string titleKey, string textKey)
        {
            if (_popupOpened) return;
            string prefabName;
            switch (type)
            {
                case TutorialShowPopupStep.TutorialPopupType.AsteroidName:
                    prefabName = "Tutorial/AsteroidTutorialPopup";
                    break;
                case TutorialShowPopupStep.TutorialPopupType.History:
                    prefabName = "Tutorial/HistoryTutorialPopup";
                    break;
                case TutorialShowPopupStep.TutorialPopupType.Introduce:
                    prefabName = "Tutorial/IntroduceTutorialPopupNew";
                    break;
                case TutorialShowPopupStep.TutorialPopupType.Advisor:
                    prefabName = "Tutorial/MainTutorialPopup";
                    break;
                case TutorialShowPopupStep.TutorialPopupType.BattleTips:
                    prefabName = "Tutorial/BattleTipTutorialPopup";
                    break;
                // A type with no prefab mapping throws instead of opening a popup.
                default:
                    throw new UnityException("TutorialPopupView.Show error");
            }
            var newObj = PopUpController.Instance.showPopUp(prefabName);
            TutorialPopupView popup = newObj.GetComponent<TutorialPopupView>();
            popup.Init(titleKey, textKey);
            // Set only after the popup has been spawned and initialized.
            _popupOpened = true;
        }

        private void Init(string titleKey, string textKey)
        {
            if (_title != null) _title.text = GetLocalizedText(titleKey); 
            if (_text != null) _text.text = GetLocalizedText(textKey);
            // Resets the draggable panel's position for the new text.
            if (_panel != null) _panel.ResetPosition();
        }

        private string GetLocalizedText(string textKey)
        {
            var text = AstroLordsLocalization.getValue(textKey);
            // After lookup, the {PLAYERNAME} placeholder is replaced with the current player's
            // name.
            text = text.Replace("{PLAYERNAME}", PlayerModel.CurrPlayer.Name);
            return text;
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }

        private void OnPopupClosed()
        {
            _popupOpened = false;
        }
    }
}
