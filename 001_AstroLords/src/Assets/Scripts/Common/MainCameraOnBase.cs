/*
 * Drives the base camera among three views by swapping the inertial camera's parameter set and
 * gliding its rotation center between targets. SetState stores the outgoing parameters and assigns
 * Target, whose setter restarts a blend. Each LateUpdate then lerps the rotation-center position
 * and the screen shift from the previous values to the current ones, and after the blend it pins
 * the center to the target. FollowAsteroid is deferred and is cancelled if FollowBuilding runs
 * first. When it really changes the state, it gives the camera a starting rotation speed.
 */
using UnityEngine;

namespace Assets.Scripts.Common
{
    /// <summary>
    /// Работа с камерой на базе.
    /// </summary>
    public class MainCameraOnBase : MainCamera
    {
        /// <summary>
        /// Set in Start and cleared in OnDestroy, separately from the base class Instance. The
        /// static FollowAsteroid does nothing while it is null.
        /// </summary>
        public static MainCameraOnBase InstanceOnBase { get; private set; }

        /// <summary>
        /// The blend advances by deltaTime / 1.0 each frame, so at 60 fps it lasts about 60 frames.
        /// </summary>
        private const float SmoothMoveDuration = 1.0f;

        public enum State
        {
            Asteroid,
            Building,
            StarbaseEquipment
        }

        [SerializeField]
        private InertialCameraManager.Parameters _asteroidView;
        [SerializeField]
        private InertialCameraManager.Parameters _buildingView;
        [SerializeField]
        private InertialCameraManager.Parameters _starbaseEquipmentView;

        [SerializeField]
        private float _angleChangeSpeedReturnToAsteroid;

        [SerializeField]
        private Transform _asteroidCenter;
        
        private State _currState;
        /// <summary>
        /// Set by FollowAsteroid and cleared by FollowBuilding. The deferred asteroid switch checks
        /// it, so a building focus requested before the switch runs wins.
        /// </summary>
        private bool _followAsteroidEnqueued;
        private Transform _target;
        private Transform _prevTarget;
        /// <summary>
        /// A value of -1 means no blend is running and the center tracks the target directly.
        /// Values from 0 to 1 are the blend fraction, and the Target setter resets it to 0.
        /// </summary>
        private float _smoothMoveProgress;

        /// <summary>
        /// The parameters that were current before the last SetState, used as the start point of
        /// the screen-shift blend.
        /// </summary>
        private InertialCameraManager.Parameters _prevParameters;

        private void Start()
        {
            InstanceOnBase = this;
            
            // _target already equals the asteroid center, so the SetState below leaves the setter
            // early and progress stays at -1. The camera therefore starts snapped, with no blend.
            _smoothMoveProgress = -1;

            _target = _asteroidCenter;
            _prevTarget = _asteroidCenter;

            SetState(State.Asteroid, _asteroidCenter);
        }

        private void OnDestroy()
        {
            InstanceOnBase = null;
        }

        private void LateUpdate()
        {
            UpdateSmoothTarget();
        }

        public static void FollowAsteroid()
        {
            if(InstanceOnBase == null)
            {
                return;
            }
            
            InstanceOnBase._followAsteroidEnqueued = true;

            // Переходы к новому состоянию требуется делать чуть позже, так как система ввода и ложный тап работает с фреймом немного позже чем вызывает ивент тут
            MonoBehaviourInstance.ExecuteAtNextFrame(() =>
            {
                if(InstanceOnBase == null)
                {
                    return;
                }
                if (!InstanceOnBase._followAsteroidEnqueued)
                {
                    return;
                }

                // The state is saved so the rotation kick below only happens when the camera
                // actually leaves another view.
                var pState = InstanceOnBase._currState;
                InstanceOnBase.SetState(State.Asteroid, InstanceOnBase._asteroidCenter);
                if (InstanceOnBase._currState != pState)
                {
                    float angle = InstanceOnBase.InertialCamera.GetAngle();
                    const float speed = 45;
                    // The speed scales with the gap between 45 and the current angle. For example,
                    // angle 30 with a factor of 2 gives 2 * (45 - 30) = 30, and an angle above 45
                    // gives a negative speed, which reverses the direction.
                    float angularSpeed = InstanceOnBase._angleChangeSpeedReturnToAsteroid * (speed - angle);
                    Vector3 direction = (InstanceOnBase.transform.position - InstanceOnBase.InertialCamera.RotationCenter.position);
                    // The cross product with world up is horizontal and perpendicular to the line
                    // from the rotation center to the camera, so it is tangent to an orbit. It is
                    // normalized so that only angularSpeed sets the magnitude.
                    Vector3 speedDirection = Vector3.Cross(direction, Vector3.up).normalized;

                    InstanceOnBase.InertialCamera.SetSpeedRotation(0, angularSpeed * speedDirection);
                }
            });
        }

        public void FollowBuilding(long buildingId)
        {
            // Cancels any pending FollowAsteroid, so the deferred asteroid switch cannot override
            // this building focus.
            _followAsteroidEnqueued = false;

            var building = global::AstroLords.Player.BaseView2.ShownBaseAsteroidModel.GetBuildingView(buildingId);
            // If no view is found for the id, the camera keeps its current state, but a pending
            // asteroid switch has still been cancelled.
            if (building == null)
            {
                return;
            }
            SetState(State.Building, building.transform);
        }

        /// <summary>
        /// Assigns the target, which may start a blend, and applies the view parameters for the
        /// state; any state other than StarbaseEquipment and Building gets the asteroid view. The
        /// outgoing parameters are kept before the swap so the screen shift can blend from them.
        /// </summary>
        private void SetState(State state, Transform _center)
        {
            _currState = state;
            Target = _center.transform;

            InertialCameraManager.Parameters p;
            switch (state)
            {
                case State.StarbaseEquipment:
                    p = _starbaseEquipmentView;
                    break;
                case State.Building:
                    p = _buildingView;
                    break;
                default:
                    p = _asteroidView;
                    break;
            }

            _prevParameters = InertialCamera.CurrParameters;
            InertialCamera.CurrParameters = p;
        }

        private Transform Target
        {
            get { return _target; }

            set
            {
                // Assigning the same transform again is ignored, so a repeated SetState with an
                // unchanged target neither restarts the blend nor overwrites _prevTarget.
                if (_target == value)
                {
                    return;
                }
                _prevTarget = _target;
                _target = value;
                _smoothMoveProgress = 0;
            }
        }

        private void UpdateSmoothTarget()
        {
            // A destroyed previous target compares equal to null under Unity's overloaded ==, so
            // the blend then starts from the current target.
            if (_prevTarget == null)
            {
                _prevTarget = _target;
            }

            // The shift is scaled by this distance so a panel offset keeps its size on screen
            // while the camera zooms. For example, at distance 12 a parameter shift of (1, 0)
            // becomes (2, 0).
            float distance = Vector3.Distance(InertialCamera.RotationCenter.position, InertialCamera.CurrCamera.transform.position);
            
            const float BaseBuildingPanelWidthInUnits = 6f;
            const float BaseBuildingPanelWidthInPixels = 800f;

            Vector2 shift;
            // Outside a blend the center is moved to the target every frame, so a moving target is
            // followed.
            if (_smoothMoveProgress < 0)
            {
                shift = InertialCamera.CurrParameters.screenShift * distance / BaseBuildingPanelWidthInUnits;
                InertialCamera.RotationCenter.position = _target.position;
            }
            else
            {
                InertialCamera.RotationCenter.position = Vector3.Lerp(_prevTarget.position, _target.position, _smoothMoveProgress);
                shift = Vector2.Lerp(_prevParameters.screenShift, InertialCamera.CurrParameters.screenShift, _smoothMoveProgress) * distance / BaseBuildingPanelWidthInUnits;

                // Progress is advanced after it has been used. The frame that pushes it past 1
                // still draws at the old fraction, and the next frame snaps to the target.
                _smoothMoveProgress += Time.deltaTime / SmoothMoveDuration;
                if (_smoothMoveProgress > 1.0f)
                {
                    _smoothMoveProgress = -1;
                }
            }

            // The x shift is multiplied by the aspect ratio and divided by 800/600 ≈ 1.33. At 16:9
            // (aspect 1.78), an x of 2 becomes about 2.67; y is used unchanged and z stays 0.
            InertialCamera.CurrCamera.transform.localPosition = new Vector3(shift.x * InertialCamera.CurrCamera.aspect / (BaseBuildingPanelWidthInPixels / 600),//в этом случае панели корректно скейлятся
                                                                                shift.y, 0);
        }
    }
}
