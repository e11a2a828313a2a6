/*
 * Drives the battle camera in each LateUpdate. It first plays any scripted move toward a target,
 * then loads the transform position into a working vector. Drag panning, arrow keys, screen-edge
 * scrolling, mouse-wheel zoom and pinch zoom all change that vector. Finally it is clamped to the
 * scene rectangle plus a border and written back. Zoom is the camera's z, which is negative, so a
 * larger magnitude is farther out. InitCameraZoom must run before the clamp is meaningful, because
 * it fills the tangent, aspect and farthest z that the clamp uses.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.AstroLords.Config;
using Battle;
using System.Collections.Generic;

namespace AstroLords.Battle
{
    public class BattleCameraController : MonoBehaviour
    {
        private const float GlowIntensity = 0.4f;
        private const float BlindFalloffTime = 0.5f;
        /// <summary>
        /// Time in client ticks that panning stays blocked after the last multi-touch frame;
        /// BattleGUI's countdown treats ticks as milliseconds, which makes this half a second.
        /// </summary>
        private const long PanningScalingDelay = 500;

        /// <summary>
        /// Edge scrolling is on only if the setting is enabled and the app is not on mobile; this
        /// is read once in OnEnable.
        /// </summary>
        private bool _screenMovesWhileArrowNearBorder;

        [SerializeField]
        private float _cameraViewAngle = 45.0f;
        [SerializeField]
        private Vector3 _cameraMoveSpeed = new Vector3(20f, 0f, 100f);
        [SerializeField]
        private Vector3 _cameraMoveSpeedByMouseNearBorders = new Vector3(1f, 1f, 0f);

        /// <summary>
        /// Zoom bounds are camera z values: Min is the nearest (least negative) and Max the
        /// farthest. With defaults, z is kept between -600 and -200.
        /// </summary>
        [SerializeField]
        private float _minZoomPos = -200;
        [SerializeField]
        private float _maxZoomPos = -600;

        [SerializeField]
        private float _minZoomPosMobile = -200;
        [SerializeField]
        private float _maxZoomPosMobile = -600;

        /// <summary>
        /// Positive distance; CenterCameraOn negates it to get the z of a centered camera.
        /// </summary>
        [SerializeField]
        private float _startZoomOnMobile = 750;
        [SerializeField]
        private float _startZoom = 1200;

        /// <summary>
        /// Finger distance when the current pinch started; -1 means no pinch is in progress.
        /// </summary>
        private float _initialTap = -1;
        /// <summary>
        /// Only z is used: it is the camera z captured while fewer than two fingers touch, and a
        /// pinch is measured from it.
        /// </summary>
        private Vector3 _prevPosition = Vector3.zero;
        /// <summary>
        /// Span between farthest and nearest zoom magnitudes, e.g. 600 - 200 = 400 with defaults;
        /// it scales pinch distance into z.
        /// </summary>
        private float _deltaZoom = -1;

        [SerializeField] private float _zoomButtonScrollAmount = 1;

        [SerializeField] private float _yOffset = 0;
        [SerializeField]
        private Transform _cameraTransform;

        public float CameraBorder = 150f;
        private float _forceCameraMoveDuration = -1;

        private long _lastMultiTouchTick;

        private bool _prevCursorPressed;
        private bool _prevPanningActive;
        private bool _startPressOverInterfaces;
        private Vector3 _prevScreenPosition = Vector3.zero;

        /// <summary>
        /// Working camera position for the current frame. UpdateScreenPanning reloads it from the
        /// transform, the zoom steps add to it, and LimitCameraToSceneSize writes it back.
        /// </summary>
        private Vector3 _pos;
        /// <summary>
        /// Tangent of half the view angle, and the screen aspect, both set by InitCameraZoom; until
        /// then they are zero, so the visible area is computed as empty.
        /// </summary>
        private float _tg;
        private float _aspect;
        /// <summary>
        /// Farthest z allowed for the current map. Negative infinity until InitCameraZoom runs, so
        /// before that only the near limit is enforced.
        /// </summary>
        private float _currMapMaxZoomPos = float.NegativeInfinity;

        /// <summary>
        /// Scripted move state: a negative duration means no move is running.
        /// </summary>
        private Vector3 _forceCameraMoveTargetPos;
        private Vector3 _forceCameraMoveStartPos;
        private float _forceCameraMoveRemainingDuration;

        public static BattleCameraController Instance { get; private set; }

        void OnEnable()
        {
            Instance = this;
            BattleSceneCamera = camera;

            // Uses absolute values because both bounds are negative z positions.
            _deltaZoom = Mathf.Abs(MaxZoomPosCurrDevice) - Mathf.Abs(MinZoomPosCurrDevice);
            // Without a camera transform, setup stops here, so edge scrolling stays off and the
            // intro field-of-view change is not applied.
            if (_cameraTransform == null)
            {
                Debug.LogWarning("Camera transform component not set");
                return;
            }
            else
            {
                _prevPosition = _cameraTransform.position;
            }
            _screenMovesWhileArrowNearBorder = SettingsController.GetSetting(SettingsController.SettingsEnum.MoveScreenArrowBorders)
                && !AppGlobalVariables.IsMobile;

            // Starts the camera at a 179 degree field of view; CameraIntroMoveCoroutine later
            // narrows it.
            InitCameraIntroMove();
        }

        void OnDisable()
        {
            Instance = null;
        }

        private float StartZoomPosCurrDevice { get { return AppGlobalVariables.IsMobile ? _startZoomOnMobile : _startZoom; } }
        private float MinZoomPosCurrDevice { get { return AppGlobalVariables.IsMobile ? _minZoomPosMobile : _minZoomPos; } }
        private float MaxZoomPosCurrDevice { get { return AppGlobalVariables.IsMobile ? _maxZoomPosMobile : _maxZoomPos; } }
        public Camera BattleSceneCamera { get; private set; }

        /// <summary>
        /// Order matters. The scripted move writes the transform, then panning reads it into _pos,
        /// so the zoom steps must come after panning or their change to _pos would be overwritten.
        /// The clamp goes last and is the only step that writes _pos back.
        /// </summary>
        void LateUpdate()
        {
            UpdateMovingCameraToTgt();
            UpdateScreenPanning();
            UpdateScreenScalingFromInputAxis();
            UpdateScreenScalingFromMultiTouch();
            LimitCameraToSceneSize(_pos);
        }

        private void UpdateScreenScalingFromInputAxis()
        {
            // A ray cast from the UI camera that hits the NGUI layer means the pointer is over the
            // interface, so the wheel is ignored there.
            var ray = UICamera.currentCamera.ScreenPointToRay(AstroInput.mousePosition);
            RaycastHit hit;
            var collided = Physics.Raycast(ray, out hit, float.MaxValue, 1 << NGUIUtils.NGUI_LAYER);
            if (collided)
            {
                return;
            }
            // Wheel delta times speed.z (100 by default), added to z: positive moves closer,
            // negative farther.
            UpdateScreenScaling(AstroInput.GetAxis("Mouse ScrollWheel") * _cameraMoveSpeed.z);
        }

        private void UpdateScreenScalingFromMultiTouch()
        {
            if (AstroInput.touchCount >= 2)
            {
                var tap1 = AstroInput.GetTouch(0).position;
                var tap2 = AstroInput.GetTouch(1).position;

                var currentTap = Vector2.Distance(tap1, tap2);
                // The first two-finger frame only records the starting distance, so zoom starts
                // changing from the next frame.
                if (_initialTap == -1)
                {
                    _initialTap = currentTap;
                }
                else
                {
                    // The argument cancels the current z, so z becomes an absolute value: the
                    // start z minus the finger-distance change times _deltaZoom/1000. Example with
                    // defaults: fingers close from 500 to 300 px, so 200 * 0.4 = 80, and z moves
                    // 80 farther out than it was when the pinch began.
                    UpdateScreenScaling(-_pos.z + _prevPosition.z - (_initialTap - currentTap) * (_deltaZoom / 1000));
                }
            }
            else
            {
                _initialTap = (-1);
                // Keeps the pinch base in step with the camera, so the next pinch starts from
                // wherever other input left z.
                _prevPosition.z = _pos.z;
            }
        }

        private void UpdateScreenScaling(float scrollAmount)
        {
            _pos.z += scrollAmount;
        }

        public void OnZoomInPressed()
        {
            UpdateScreenScaling(_zoomButtonScrollAmount);
            LimitCameraToSceneSize(_pos);
        }

        public void OnZoomOutPressed()
        {
            UpdateScreenScaling(-_zoomButtonScrollAmount);
            LimitCameraToSceneSize(_pos);
        }

        /// <summary>
        /// True for PanningScalingDelay ticks after any frame with two or more touches, so lifting
        /// one finger after a pinch does not turn into a drag.
        /// </summary>
        private bool ScalingDisablesPanning
        {
            get
            {
                return _lastMultiTouchTick + PanningScalingDelay
                    > AppGlobalVariables.ClientTick;
            }
        }

        private void UpdatePanningScalingRestriction()
        {
            if (AstroInput.touchCount >= 2)
            {
                _lastMultiTouchTick = AppGlobalVariables.ClientTick;
            }
        }

        /// <summary>
        /// Intersects the ray with the z = 0 battle plane by solving origin.z + t * direction.z =
        /// 0. If direction.z is zero, the time is infinite or NaN.
        /// </summary>
        public static Vector3 Get0ZPoint(Ray ray)
        {
            var time = -ray.origin.z / ray.direction.z;
            return ray.origin + ray.direction*time;
        }

        private void UpdateScreenPanning()
        {
            
            UpdatePanningScalingRestriction();

            // Reloads from the transform every frame, which drops any _pos changes that were not
            // written back last frame.
            _pos = _cameraTransform.position;

            bool cursorPressed;
            // On the mobile interface, one touch or the left mouse button drags. On desktop, the
            // right mouse button drags.
            if (AppGlobalVariables.MobileUI)
            {
                cursorPressed = AstroInput.touchCount == 1 || AstroInput.GetMouseButton(0);
            }
            else
            {
                cursorPressed = AstroInput.GetMouseButton(1);
            }

            // Checked only on the frame the press begins: a press that starts over the interface
            // or while targeting never pans until it is released.
            if (!_prevCursorPressed && cursorPressed)
            {
                _startPressOverInterfaces = InertialCameraManager.IsCursorOverInterfaces() || ShipControllingGUI.InstanceWithWeaponSlots != null && ShipControllingGUI.IsTargeting;
            }
            var camPanningActive = cursorPressed && !ScalingDisablesPanning && 
                                   !InertialCameraManager.IsCursorOverInterfaces() && !ShipControllingGUI.IsTargeting 
                                   && !_startPressOverInterfaces;

            if (AstroInput.GetKey(KeyCode.LeftArrow) || AstroInput.GetKey(KeyCode.RightArrow) || AstroInput.GetKey(KeyCode.UpArrow) || AstroInput.GetKey(KeyCode.DownArrow))
            {
                _pos.x += AstroInput.GetAxis("Horizontal") * _cameraMoveSpeed.x;
                _pos.y += AstroInput.GetAxis("Vertical") * _cameraMoveSpeed.y;
            }

            // Edge scrolling only while no mouse button is held, so it cannot add to a drag.
            if (!AstroInput.GetMouseButton(0) && !AstroInput.GetMouseButton(1) && !InertialCameraManager.IsCursorOverInterfaces() && _screenMovesWhileArrowNearBorder)
            {
                
                // A cursor within 70 pixels of an edge moves the camera that way by the per-frame
                // edge speed; corners move on both axes.
                var leftBorder = Mathf.Abs(AstroInput.mousePosition.x) < 70;
                var rightBorder = Mathf.Abs(AstroInput.mousePosition.x - Screen.width) < 70;
                var upBorder = Mathf.Abs(AstroInput.mousePosition.y - Screen.height) < 70;
                var downBorder = Mathf.Abs(AstroInput.mousePosition.y) < 70;
                if (leftBorder) _pos.x -= _cameraMoveSpeedByMouseNearBorders.x;
                if (rightBorder) _pos.x += _cameraMoveSpeedByMouseNearBorders.x;
                if (upBorder) _pos.y += _cameraMoveSpeedByMouseNearBorders.y;
                if (downBorder) _pos.y -= _cameraMoveSpeedByMouseNearBorders.y;
            }
            Vector3 cursorPosition;
            if (cursorPressed)
            {
                if (AstroInput.touches.Length > 0)
                {

                    cursorPosition = AstroInput.GetTouch(0).position;
                }
                else
                {
                    cursorPosition = AstroInput.mousePosition;
                
                }

            }
            else
            {
                cursorPosition = Vector3.zero;
            }
            // Needs panning active in both the previous and the current frame; otherwise the
            // stored screen position would be stale or zero.
            if (_prevPanningActive && camPanningActive)
            {
                //position correspondes to point, cursor was on when panning started
                var prevCursorPos = Get0ZPoint(Camera.main.ScreenPointToRay(_prevScreenPosition));
                var currentTargetPos = Get0ZPoint(Camera.main.ScreenPointToRay(cursorPosition));

                // Moves the camera by the world offset between the two cursor points, so the
                // battle point under the cursor stays under it while dragging.
                _pos += prevCursorPos - currentTargetPos;
            }

            // Saved even when not pressed, as zero; the both-frames check above keeps that zero
            // from being used.
            _prevScreenPosition = cursorPosition;
            _prevPanningActive = camPanningActive;
            _prevCursorPressed = cursorPressed;
        }

        private void InitCameraIntroMove()
        {
            var _camera = camera;
            _camera.fieldOfView = 179;
        }

        private IEnumerator CameraIntroMoveCoroutine()
        {
            InitCameraIntroMove();

            var _camera = camera;
            var delta = 19.285715f;
            // Runs only while the battle is awake or pre-awake. Each active frame the step grows
            // by 5 percent, so the narrowing speeds up. The loop stops once the view is at 45
            // degrees or less, and then the configured view angle is set exactly.
            while (_camera.fieldOfView > 45)
            {
                if (BattleClient.Instance != null)
                {
                    if (BattleClient.Awaken || BattleClient.Instance.PreAwaken)
                    {
                        _camera.fieldOfView -= delta*Time.deltaTime;
                        delta *= 1.05f;
                    }
                }
                yield return null;
            }
            if (_camera != null)
            {
                _camera.fieldOfView = _cameraViewAngle;
            }
        }

        /// <summary>
        /// Must run after the scene size and screen size are known; the clamp in
        /// LimitCameraToSceneSize depends on the values it sets.
        /// </summary>
        public void InitCameraZoom()
        {
            _tg = Mathf.Tan(_cameraViewAngle * Mathf.PI / 180 / 2);
            _aspect = (float)Screen.width / Screen.height;

            // Distance at which the scene width plus a border on each side exactly fills the view.
            // Visible width at distance d is 2 * d * tan(half angle) * aspect.
            var fittingBySceneWidth = (BattleConfig.Instance.SceneWidth + CameraBorder * 2) / (2 * _aspect * _tg);
            var fittingBySceneHeight = (BattleConfig.Instance.SceneHeight + CameraBorder * 2) / (2 * _tg);

            // The farthest allowed z is the nearest of the device limit and the two fit distances.
            // Example: a 45 degree angle gives tan about 0.414; with scene height 1000 and border
            // 150 the height fit is 1300 / 0.828, about 1569. So the device limit of 600 wins, and
            // the bound is -600.
            _currMapMaxZoomPos = -Mathf.Min(-MaxZoomPosCurrDevice, fittingBySceneWidth, fittingBySceneHeight);
        }

        private void LimitCameraToSceneSize(Vector3 pos)
        {
            // Zoom is clamped first, because the visible area below depends on the clamped z.
            pos.z = Mathf.Clamp(pos.z, _currMapMaxZoomPos, MinZoomPosCurrDevice);
            const float spaceDownModifier = 0.87f;
            const float spaceUpModifier = 1f;
            // With the alternative fight interface on, only 82 percent of the left half-width
            // counts as visible. The top edge likewise uses 87 percent of the half-height.
            var spaceRightModifier =
        SettingsController.GetSetting(SettingsController.SettingsEnum.AlternativeFightInterface)
                      ? 0.82f
                      : 1f;
            const float spaceLeftModifier = 1f;
            // Example: z = -400 and tan 0.414 give a height of about 331 world units; at aspect
            // 16/9 that is about 589 wide.
            var visibleAreaHeight = -pos.z*_tg*2;
            var visibleAreaWidth = visibleAreaHeight*_aspect;
            var cameraUp = pos.y + visibleAreaHeight*0.5f*spaceDownModifier; //view frustrum up border in battle coordinates
            var cameraDown = pos.y - visibleAreaHeight*0.5f*spaceUpModifier; //view frustrum down border in battle coordinates
            var cameraRight = pos.x + visibleAreaWidth*0.5f*spaceLeftModifier; //view frustrum right border in battle coordinates
            var cameraLeft = pos.x - visibleAreaWidth*0.5f*spaceRightModifier; //view frustrum left border in battle coordinates

            // Right is corrected before left and up before down. If the view is larger than the
            // allowed span, the left and down corrections win because they are applied last.
            if (cameraRight > BattleConfig.Instance.SceneWidth + CameraBorder) //limit camera to battle scene size. right border.
            {
                pos.x -= cameraRight - BattleConfig.Instance.SceneWidth - CameraBorder;
            }

            if (cameraLeft < -CameraBorder) //limit camera to battle scene size. left border.
            {
                pos.x += -cameraLeft - CameraBorder;
            }

            if (cameraUp > BattleConfig.Instance.SceneHeight + CameraBorder) //limit camera to battle scene size. up border.
            {
                pos.y -= cameraUp - BattleConfig.Instance.SceneHeight - CameraBorder;
            }

            if (cameraDown < -CameraBorder) //limit camera to battle scene size. down border.
            {
                pos.y += -cameraDown - CameraBorder;
            }
 
            // The only place in the frame loop where the clamped position reaches the transform.
            _cameraTransform.position = pos;
            if (AppGlobalVariables.DebugDrawGeometryInBattle)
            {
                Debug.DrawLine(new Vector3(0, 0, 0), new Vector3(BattleConfig.Instance.SceneWidth, 0, 0));
                Debug.DrawLine(new Vector3(0, BattleConfig.Instance.SceneHeight, 0), new Vector3(BattleConfig.Instance.SceneWidth, BattleConfig.Instance.SceneHeight, 0));
                Debug.DrawLine(new Vector3(0, 0, 0), new Vector3(0, BattleConfig.Instance.SceneHeight, 0));
                Debug.DrawLine(new Vector3(BattleConfig.Instance.SceneWidth, 0, 0), new Vector3(BattleConfig.Instance.SceneWidth, BattleConfig.Instance.SceneHeight, 0));
            }
        }

        public void CenterCameraOn(Vector3 pos)
        {
            CenterCameraOn(pos, -1);
        }

        /// <summary>
        /// A negative duration snaps at once. Zero or positive is eased in UpdateMovingCameraToTgt;
        /// zero completes on the next frame.
        /// </summary>
        public void CenterCameraOn(Vector3 pos, float duration)
        {
            _forceCameraMoveTargetPos = pos;
            _forceCameraMoveTargetPos.y += _yOffset;
            _forceCameraMoveTargetPos.z = _cameraTransform.position.z;
            // The target z is always the device start zoom, e.g. -1200 on desktop. The clamp in
            // the frame loop then limits it to the map's farthest z.
            _forceCameraMoveTargetPos.z = -StartZoomPosCurrDevice;
            _forceCameraMoveStartPos = _cameraTransform.position;
            _forceCameraMoveDuration = duration;
            _forceCameraMoveRemainingDuration = _forceCameraMoveDuration;
            if (duration < 0)
            {
                _cameraTransform.position = _forceCameraMoveTargetPos;
            }
        }

        private void UpdateMovingCameraToTgt()
        {
            if (_forceCameraMoveDuration < 0)
            {
                return;
            }
            _forceCameraMoveRemainingDuration -= Time.deltaTime;
            if (_forceCameraMoveRemainingDuration > 0)
            {
                // Linear easing by elapsed fraction. Example: duration 2 with 0.5 remaining gives
                // t = 0.75.
                _cameraTransform.position = Vector3.Lerp(_forceCameraMoveStartPos,
                                                         _forceCameraMoveTargetPos,
                                                         1.0f - _forceCameraMoveRemainingDuration/_forceCameraMoveDuration);
            }
            else
            {
                // Lands exactly on the target and marks the move finished.
                _cameraTransform.position = _forceCameraMoveTargetPos;
                _forceCameraMoveDuration = -1;
            }
        }

        public void OnBattleAwake()
        {
            StartCoroutine(CameraIntroMoveCoroutine());
            Vector3 targetPos;
            if (BattleInstance.Instance.shipManager.CurrentShip != null)
            {
                targetPos = BattleInstance.Instance.shipManager.CurrentShip.Position;
            }
            else
            {
                // With no current ship, the camera centers on the scene midpoint.
                targetPos = new Vector3(BattleConfig.Instance.SceneWidth, BattleConfig.Instance.SceneHeight, 0)*0.5f;
            }
            // The one-argument overload passes -1, so the camera snaps straight to the target.
            CenterCameraOn(targetPos);
            BattleClient.Instance.InitBattleHeartBeat();
        }

        public void BlindEffect(bool blind)
        {
            // Looks for the effect only on this camera's own object; if it is missing, an error is
            // logged and nothing changes.
            var noiseEffect = GetComponent<NoiseEffect>();
            if (noiseEffect == null)
            {
                Debug.LogError("no glow NoiseEffect found on camera ");
                return;
            }
            noiseEffect.enabled = blind;
        }
    }
}
