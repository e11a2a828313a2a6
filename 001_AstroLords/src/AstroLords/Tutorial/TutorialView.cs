/*
 * Drives the tutorial pointers: a 2D arrow aimed at a registered tutorial control or at a 3D
 * transform, a finger with a drag gesture, building selection highlights and an unblocking effect.
 * The enabled instance is exposed as the static Instance. ShownTutorialControlId and
 * ShownTransform record the current target, where -1 and null mean no control or no transform.
 * Hiding the arrow also clears any building selection.
 */
using AstroLords.Buildings;
using AstroLords.Hangar;
using AstroLords.Player;
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class TutorialView : MonoBehaviour
    {
        [SerializeField]
        private Tutorial2DArrow _arrow;

        [SerializeField]
        private TutorialFinger _finger;

        [SerializeField]
        private GameObject _unblockingEffectPrefab;

        public static TutorialView Instance { get; private set; }

        private void OnEnable()
        {
            // Only the most recently enabled view is reachable through Instance; disabling clears
            // it along with the selection highlight.
            Instance = this;
        }

        private void OnDisable()
        {
            Instance = null;
            HideBuildingSelection();
        }

        public int ShownTutorialControlId { get; private set; }

        public Transform ShownTransform { get; private set; }

        public bool ArrowShown => !_arrow.IsHidden;

        public void HideArrowAndFinger()
        {
            if (_arrow != null) _arrow.Hide();
            if (_finger != null) _finger.Hide();
            HideBuildingSelection();
            ShownTutorialControlId = -1;
            ShownTransform = null;
        }

        public void HideFinger()
        {
            if (_finger != null) _finger.Hide();
        }

        public void HideArrow()
        {
            if (_arrow != null) _arrow.Hide();
            HideBuildingSelection();
        }

        private void HideBuildingSelection()
        {
            if (BuildingStateVisualizationView.Instance != null)
                BuildingStateVisualizationView.Instance.RemoveSelectionView();
        }

        /// <summary>
        /// Looks up the control by id and name and does nothing if it is missing, leaving the
        /// previous arrow state unchanged.
        /// </summary>
        public void ShowArrow(int tutorialControlId, string tutorialControlName, HighlightSettings highlightSettings)
        {
            var control = TutorialControlsModel.Instance.GetControl(tutorialControlId, tutorialControlName);
            if (control == null) return;
            ShownTutorialControlId = tutorialControlId;
            bool horizontal = highlightSettings.ArrowDirection == Tutorial2DArrow.ArrowDirection.Left ||
                highlightSettings.ArrowDirection == Tutorial2DArrow.ArrowDirection.Right;
            Vector2 shift;
            bool isRound;
            // Without overrides, the control's own shift and shape are used. With overrides, the
            // highlight size is written onto the control before the offset below reads its size.
            if (!highlightSettings.TutorialControlParamsOverriden)
            {
                shift = new Vector2(control.CenterShiftX, control.CenterShiftY);
                isRound = control.IsRound;
            }
            else
            {
                control.OverridenSizeX = highlightSettings.HighlightSize.x;
                control.OverridenSizeY = highlightSettings.HighlightSize.y;
                shift = highlightSettings.HighlightShift;
                isRound = highlightSettings.HighlightIsRound;
            }
            // For left or right arrows the offset is half the control's width, otherwise half its
            // height, plus ArrowShift; for example, a 200x80 size, a Left arrow and an ArrowShift
            // of 10 give 110.
            float offset = (horizontal ? control.GetSize().x * 0.5f : control.GetSize().y * 0.5f) + highlightSettings.ArrowShift;
            // GetSize is passed as a delegate rather than as a value.
            _arrow.Show(control, highlightSettings, offset, control.GetSize, shift, isRound, control.CanMove);
        }

        public void ShowArrow(Transform targetPos, long buildingId)
        {
            ShownTutorialControlId = -1;
            ShownTransform = targetPos;
            _arrow.Show3D(targetPos, Tutorial2DArrow.ArrowDirection.Top);
            // A buildingId of -1 shows the arrow without selecting a building.
            if (buildingId != -1 && BuildingStateVisualizationView.Instance != null)
                BuildingStateVisualizationView.Instance.AddOrReplaceSelectionView(buildingId);
        }

        public void ShowFinger(Transform sourceTransform, Vector2 dragVector)
        {
            if (_finger == null) return;
            ShownTutorialControlId = -1;
            ShownTransform = sourceTransform;
            // The finger gets a lambda that recomputes the position from the transform, rather
            // than a fixed value.
            _finger.Show(() => GetScreenPosForTransform(sourceTransform), dragVector);
        }

        private Vector2 GetScreenPosForTransform(Transform sourceTransform)
        {
            // Returns zero when the transform has no root or its hierarchy has no UICamera.
            // Otherwise it maps the transform's world position into the camera's local space.
            if (sourceTransform == null || sourceTransform.root == null) return Vector2.zero;
            var camera = sourceTransform.root.GetComponentInChildren<UICamera>();
            if (camera == null) return Vector2.zero;
            return camera.transform.InverseTransformPoint(sourceTransform.parent.TransformPoint(sourceTransform.localPosition));
        }

        public bool FingerShown => !_finger.IsHidden;

        public void ShowUnblockingEffect(Transform transform)
        {
            NGUITools.AddChild(transform.gameObject, _unblockingEffectPrefab);
        }
    }
}
