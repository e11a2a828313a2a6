/*
 * Turns mouse and touch input on the Oort star map into tap and long-tap handling, and keeps the
 * Oort UI strategy's distance state current. Update records the press time and position in static
 * fields. On a release close to that start point it dispatches by how long the press lasted.
 * LateUpdate re-evaluates the distance state every frame without firing events for an unchanged
 * state.
 */
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;
// ReSharper disable SuggestVarOrType_SimpleTypes
// ReSharper disable SuggestVarOrType_BuiltInTypes
// ReSharper disable SuggestVarOrType_Elsewhere
// ReSharper disable SuggestVarOrType_DeducedTypes

namespace AstroLords.UI.Oort
{
    public class StarMapNavigationController : BaseInternalController<OortController>
    {
        #region private vars
        /// <summary>
        /// Presses shorter than this, measured in AppGlobalVariables.ClientTick units, count as
        /// taps; longer ones count as long taps.
        /// </summary>
        public const long LongTouchDelay = 500; //milliseconds

        /// <summary>
        /// Touch count from the previous frame. A change from exactly 1 to 0 marks a single finger
        /// being lifted.
        /// </summary>
        private int _prevTouchCount;

        [SerializeField]
        private float _clipPlane = .3f;

        /// <summary>
        /// These are static so that the static TouchIsShort and IsTap can read them. They are
        /// shared by all instances.
        /// </summary>
        private static long _touchStartTick;
        private static Vector2 _touchStartPos;
        /// <summary>
        /// Last position of the first touch. At release no touch is left to read, so this stored
        /// value is used.
        /// </summary>
        private Vector2 _prevTouchPos;

        #endregion


        #region notifications

        public void registerNotifications()
        {
        }

        public void unRegisterNotifications()
        {
        }

        #endregion

        /// <summary>
        /// Acts only while the active strategy is OortUIStrategy and a current base exists. The
        /// state is always set to ShowOort. The event fires with the old and new state when a
        /// handler is attached and either isFireNotifications is true or the state changed.
        /// Example: old state ShowOort with isFireNotifications false fires nothing.
        /// </summary>
        public void calculateOortDistanceState(bool isFireNotifications)
        {
            if (!(AppGlobalVariables.getUIStrategy is OortUIStrategy) || controller.model.currentBase == null)
            {
                return;
            }

            var _strategy = AppGlobalVariables.getTypizedUIStrategy<OortUIStrategy>();

            var _oortState = _strategy.oortDistanceState;

            _strategy.oortDistanceState = OortDistanceState.ShowOort;


            if ((OortUIStrategy.OnOortDistanceStateChanged == null) ||
                (!isFireNotifications && (_oortState == _strategy.oortDistanceState)))
            {
                return;
            }

            OortUIStrategy.OnOortDistanceStateChanged(_oortState, _strategy.oortDistanceState);
        }

        public static bool TouchIsShort
        {
            get
            {
                // Example: a press at tick 1000 is short when checked at 1400, and no longer short
                // at 1500.
                return AppGlobalVariables.ClientTick < _touchStartTick + LongTouchDelay;
            }
        }

        public static bool IsTap
        {
            get
            {
                return TouchIsShort && PositionsAreClose(_touchStartPos, AstroInput.mousePosition);
            }
        }

        private static bool PositionsAreClose(Vector2 touchStartPos, Vector2 touchEndPos)
        {
            // The 20 is measured in the screen coordinates that mousePosition and touch positions
            // use.
            return Vector2.Distance(touchStartPos, touchEndPos) < 20f;
        }

        private void Update()
        {
            if (AstroInput.GetMouseButtonUp(0) &&
                PositionsAreClose(_touchStartPos, AstroInput.mousePosition))
            {
                if (TouchIsShort)
                {
                    onTap(AstroInput.mousePosition, 1);
                }
                else
                {
                    onLongTap(AstroInput.mousePosition);
                }
            }
            // Handles a single-finger touch release. It uses the stored _prevTouchPos because the
            // touch is gone in this frame.
            if ((AstroInput.touchCount == 0) &&
                (_prevTouchCount == 1) && PositionsAreClose(_touchStartPos, _prevTouchPos))
            {
                if (AppGlobalVariables.ClientTick < _touchStartTick + LongTouchDelay)
                {
                    onTap(_prevTouchPos, 1);
                }
                else
                {
                    onLongTap(_prevTouchPos);
                }
            }

            // The new press is recorded after the release checks. A mouse press takes precedence
            // over the touch position.
            if (AstroInput.GetMouseButtonDown(0) || (AstroInput.touchCount == 1 && _prevTouchCount == 0))
            {
                _touchStartTick = AppGlobalVariables.ClientTick;
                _touchStartPos = AstroInput.GetMouseButtonDown(0)
                                ? (Vector2)AstroInput.mousePosition
                                : AstroInput.GetTouch(0).position;
            }
            // Updated last, so the next frame can detect the 1 to 0 transition.
            _prevTouchCount = AstroInput.touchCount;
            if (AstroInput.touchCount > 0)
            {
                _prevTouchPos = AstroInput.GetTouch(0).position;
            }
        }

        private void onTap(Vector3 mousePosition, int count)
        {
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            calculateOortDistanceState(false);
        }

        private void onLongTap(Vector2 fingerPos)
        {
            // Long taps are ignored unless the camera is in the Oort distance state and
            // OortModel.Instance.isOwnNube is false.
            if (OortView2.Instance.CameraState != OortCameraController.DistanceState.Oort || OortModel.Instance.isOwnNube)
            {
                return;
            }
            // The 15 is passed to GetOortLocationByScreenCoo along with the finger position. A
            // null result means no location was found and nothing is highlighted.
            var _highlightedObj = OortView2.Instance.GetOortLocationByScreenCoo(fingerPos, 15f);

            if (_highlightedObj == null) return;
                
            OortHighlightManager.Instance.OnHighlightTap(GeometryUtils.getSphereLocation(_highlightedObj));
           
        }

        private StarMapResource selectedResource
        {
            get
            {
                return controller.starMapController.selectedResource;
            }
        }
    }
}
