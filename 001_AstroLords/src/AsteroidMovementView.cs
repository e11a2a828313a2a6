/*
 * Steering of the player's selected asteroid: the planned manoeuvre (a new course and speed, or
 * a flight to a point), its prices, and the commands that start it (OortMakeManeuver,
 * CreateManeuverToSpecificPoint) or accelerate the current one (OortAccelerateManeuver). The
 * price of a flight to a point is asked from the server (GetTimeForManeuverToSpecificPoint)
 * a moment after the point stops changing. An instance in a scene shows the course of the
 * shown own base.
 */
using System;
using AstroLords.Base;
using AstroLords.Commands;
using AstroLords.Commands.OortCloud;
using AstroLords.Domain.Base;
using AstroLords.OortCloud;
using AstroLords.Player;
using AstroLords.Services;
using UnityEngine;

public class AsteroidMovementView : MonoBehaviour
{
    /// <summary>
    /// Seconds the flight point must stay unchanged before its price is asked from the server.
    /// </summary>
    private const float PriceRequestDelay = 0.7f;

    /// <summary>
    /// The selected own asteroid's place and course, as the trajectory preview draws them.
    /// </summary>
    public class SelectedAsteroidInfo
    {
        public readonly MovementStorageInfo movementStorage;
        public readonly float longitude;
        public readonly float latitude;

        public SelectedAsteroidInfo(MovementStorageInfo movementStorage, float longitude, float latitude)
        {
            this.movementStorage = movementStorage;
            this.longitude = longitude;
            this.latitude = latitude;
        }
    }

    [SerializeField]
    private UILabel _speedLabel;
    [SerializeField]
    private UILabel _bearingLabel;
    [SerializeField]
    private Transform _arrow;
    [SerializeField]
    private Transform _arrowParent;

    public static event Action<long, int, int> OnFlightPriceFromServerReceived;

    private static ManeurModel _plannedManeuver;
    private static WaitingArrowWithBlackout _priceWaiting;
    private static float _priceRequestTime = -1f;
    private static ManeurModel.ManeurToSpecificPointPrice _lastPointPrice;

    public static AsteroidMovementView Instance { get; private set; }

    public static ManeurModel plannedManeuver
    {
        get { return _plannedManeuver; }
    }

    #region Selected asteroid

    /// <summary>
    /// The player's asteroid being steered: the one selected on the cloud, else the shown base;
    /// null when that asteroid is not the player's.
    /// </summary>
    public static IReadonlyBaseModel OwnSelectedBase
    {
        get
        {
            if (PlayerModel.CurrPlayer == null)
            {
                return null;
            }
            long baseId = BaseView2.ShownBaseId;
            if (OortView2.Instance != null && OortView2.Instance.SelectedAsteroid != null)
            {
                if (!OortView2.Instance.SelectedAsteroid.IsOwnAsteroid)
                {
                    return null;
                }
                baseId = OortView2.Instance.SelectedAsteroid.AsteroidId;
            }
            return PlayerModel.CurrPlayer.GetBaseModel(baseId);
        }
    }

    public static bool OwnBaseSelected
    {
        get { return OwnSelectedBase != null; }
    }

    public static SelectedAsteroidInfo SelectedBase
    {
        get
        {
            IReadonlyBaseModel baseModel = OwnSelectedBase;
            if (baseModel == null)
            {
                return null;
            }
            BaseInfo baseInfo = new BaseInfo(baseModel);
            BaseLocationInfo location = baseInfo.ShownLocationInfo;
            return new SelectedAsteroidInfo(baseInfo.movementStorage, location.longitude, location.latitude);
        }
    }

    #endregion

    #region Planned manoeuvre

    public static void SetPlannedManeuver(ManeurModel maneuver)
    {
        _plannedManeuver = maneuver;
        _lastPointPrice = null;
    }

    public static void GeneratePlannedManeurIfNotExist()
    {
        IReadonlyBaseModel baseModel = OwnSelectedBase;
        if (_plannedManeuver != null || baseModel == null || baseModel.Movement == null)
        {
            return;
        }
        IReadonlyMovementModel movement = baseModel.Movement;
        SetPlannedManeuver(new ManeurModel(movement.CurrBearing, movement.CurrSpeed, movement.CurrBearing, movement.CurrSpeed, null));
    }

    /// <summary>
    /// Makes the plan a flight to the point; null makes it a change of course again.
    /// </summary>
    public static void SetDestinationCoo(OortLocationModel destination)
    {
        GeneratePlannedManeurIfNotExist();
        if (_plannedManeuver == null)
        {
            return;
        }
        SetPlannedManeuver(new ManeurModel(_plannedManeuver.StartBearing, _plannedManeuver.StartSpeed, _plannedManeuver.EndBearing, _plannedManeuver.EndSpeed, destination));
    }

    public static void SetPlannedSpeed(int speed, long asteroidId)
    {
        GeneratePlannedManeurIfNotExist();
        if (_plannedManeuver == null)
        {
            return;
        }
        SetPlannedManeuver(new ManeurModel(_plannedManeuver.StartBearing, _plannedManeuver.StartSpeed, _plannedManeuver.EndBearing, Mathf.Max(0, speed), null));
        TrajectoryPreview.ShowTrajectoryPlan();
    }

    public static void SetPlannedAngle(int angle)
    {
        GeneratePlannedManeurIfNotExist();
        if (_plannedManeuver == null)
        {
            return;
        }
        int bearing = Mathf.RoundToInt(GeometryUtils.correctAngle(angle));
        SetPlannedManeuver(new ManeurModel(_plannedManeuver.StartBearing, _plannedManeuver.StartSpeed, bearing, _plannedManeuver.EndSpeed, null));
        TrajectoryPreview.ShowTrajectoryPlan();
    }

    /// <summary>
    /// The course (degrees clockwise from up) of a touch on the course dial, the dial's centre
    /// being the origin.
    /// </summary>
    public static int GetAngleFromTouchArea(Vector2 position)
    {
        return Mathf.RoundToInt(GeometryUtils.correctAngle(Mathf.Atan2(position.x, position.y) * Mathf.Rad2Deg)) % 360;
    }

    /// <summary>
    /// A change of course costs energy only; a flight to a point costs the minerals the server
    /// last quoted for it.
    /// </summary>
    public static int CalcManeurMineralsPrice()
    {
        if (_plannedManeuver == null || _plannedManeuver.TargetLocation == null || _lastPointPrice == null)
        {
            return 0;
        }
        return _lastPointPrice.Minerals;
    }

    #endregion

    #region Price of a flight to a point

    public static void StartWaitingToUpdatePriceToPoint(WaitingArrowWithBlackout waiting)
    {
        if (_priceWaiting != null && _priceWaiting != waiting)
        {
            _priceWaiting.Hide();
        }
        _priceWaiting = waiting;
        if (_priceWaiting != null)
        {
            _priceWaiting.ShowWaiting();
        }
        _priceRequestTime = Time.realtimeSinceStartup + PriceRequestDelay;
    }

    /// <summary>
    /// Asks the price once the point has stayed unchanged long enough; called every frame.
    /// </summary>
    public static void UpdateWaitingToUpdatePriceToPoint()
    {
        if (_priceRequestTime < 0f || Time.realtimeSinceStartup < _priceRequestTime)
        {
            return;
        }
        _priceRequestTime = -1f;
        IReadonlyBaseModel baseModel = OwnSelectedBase;
        if (baseModel == null || _plannedManeuver == null || _plannedManeuver.TargetLocation == null)
        {
            HidePriceWaiting();
            return;
        }
        IReadonlyOortLocationModel target = _plannedManeuver.TargetLocation;
        MovementController.SendGetManeurToPointPrice(baseModel.Id, target.Longitude, target.Latitude, price =>
        {
            HidePriceWaiting();
            if (price == null)
            {
                return;
            }
            _lastPointPrice = price;
            if (OnFlightPriceFromServerReceived != null)
            {
                OnFlightPriceFromServerReceived(price.Duration, price.Energy, price.Minerals);
            }
        });
    }

    private static void HidePriceWaiting()
    {
        if (_priceWaiting != null)
        {
            _priceWaiting.Hide();
            _priceWaiting = null;
        }
    }

    #endregion

    #region Commands

    public static void StartNormalManeur(long asteroidId, ManeurModel maneuver, Action<bool> onResponse)
    {
        Send(new OortMakeManeuverCommand(asteroidId, maneuver), asteroidId, onResponse);
    }

    public static void StartFlightToCoo(long asteroidId, IReadonlyOortLocationModel destination, Action<bool> onResponse)
    {
        Send(new CreateManeuverToSpecificPointCommand(asteroidId, destination, false), asteroidId, onResponse);
    }

    public static void AccelerateManeurAfterConfirmation(Action<bool> onResponse)
    {
        IReadonlyBaseModel baseModel = OwnSelectedBase;
        if (baseModel == null || baseModel.Movement == null || baseModel.Movement.CurrManeur == null)
        {
            if (onResponse != null)
            {
                onResponse(false);
            }
            return;
        }
        long baseId = baseModel.Id;
        ConfirmationPopup.Show(confirmed =>
        {
            if (!confirmed)
            {
                if (onResponse != null)
                {
                    onResponse(false);
                }
                return;
            }
            Send(new OortAccelerateManeuverCommand(baseId), baseId, onResponse);
        }, AstroLordsLocalization.getValue("ACCELERATE_MANEUVER_QUESTION"));
    }

    /// <summary>
    /// Sends the command; on success the plan starts again from the asteroid's course and the base is
    /// loaded again, so that its new course shows.
    /// </summary>
    private static void Send(Command command, long baseId, Action<bool> onResponse)
    {
        Command.ExecuteWithUIResponder(command, exception =>
        {
            if (onResponse != null)
            {
                onResponse(false);
            }
        }).AddResponder<Response>(response =>
        {
            SetPlannedManeuver(null);
            GeneratePlannedManeurIfNotExist();
            SyncCommand.SendUpdateBase(baseId);
            if (onResponse != null)
            {
                onResponse(true);
            }
        });
    }

    #endregion

    #region Showing

    public static void ShowManeurPhasesInfo()
    {
        DescriptionPopUp.Show(AstroLordsLocalization.getValue("MANEUVER_PHASES_INFO_TITLE"), AstroLordsLocalization.getValue("MANEUVER_PHASES_INFO_DESCRIPTION"));
    }

    /// <summary>
    /// Turns the arrow inside its dial to the course (degrees clockwise from up) and stretches
    /// it with the speed; a standing asteroid shows no arrow.
    /// </summary>
    public static void UpdateBearingArrow(Transform arrow, Transform arrowParent, int bearing, int speed)
    {
        if (arrow == null)
        {
            return;
        }
        arrow.gameObject.SetActive(speed > 0);
        if (arrowParent != null && arrow.parent != arrowParent)
        {
            arrow.parent = arrowParent;
        }
        arrow.localRotation = Quaternion.Euler(0f, 0f, -bearing);
        arrow.localScale = new Vector3(1f, Mathf.Max(1, speed), 1f);
    }

    public static void UpdateFormattedSpeedBearing(UILabel speedLabel, UILabel bearingLabel)
    {
        IReadonlyBaseModel baseModel = OwnSelectedBase;
        bool known = baseModel != null && baseModel.Movement != null;
        speedLabel.text = known ? baseModel.Movement.CurrSpeed.ToString() : "??";
        bearingLabel.text = known ? baseModel.Movement.CurrBearing + "°" : "??";
    }

    /// <summary>
    /// Names the phase of the current manoeuvre: stopping, turning, speeding up or moving.
    /// </summary>
    public static void UpdateCurrPhaseText(GameObject infoParent, UILabel status)
    {
        IReadonlyBaseModel baseModel = OwnSelectedBase;
        IReadonlyManeurModel maneuver = baseModel == null || baseModel.Movement == null ? null : baseModel.Movement.CurrManeur;
        infoParent.SetActive(maneuver != null);
        if (maneuver == null)
        {
            return;
        }
        string phase;
        if (maneuver.StartSpeed > maneuver.EndSpeed)
        {
            phase = "STOPPING";
        }
        else if (maneuver.StartBearing != maneuver.EndBearing)
        {
            phase = "TURNING";
        }
        else if (maneuver.StartSpeed < maneuver.EndSpeed)
        {
            phase = "SPEED_UP";
        }
        else
        {
            phase = "MOVING";
        }
        status.text = AstroLordsLocalization.getFormat("MANEUVER_PHASE_{0}", phase);
    }

    public static void UpdateInstanceView()
    {
        if (Instance != null)
        {
            Instance.UpdateView();
        }
    }

    /// <summary>
    /// Forgets the plan on logout.
    /// </summary>
    public static void Destroy()
    {
        SetPlannedManeuver(null);
        HidePriceWaiting();
        _priceRequestTime = -1f;
    }

    private void UpdateView()
    {
        if (_speedLabel != null && _bearingLabel != null)
        {
            UpdateFormattedSpeedBearing(_speedLabel, _bearingLabel);
        }
        IReadonlyBaseModel baseModel = OwnSelectedBase;
        if (_arrow != null && baseModel != null && baseModel.Movement != null)
        {
            UpdateBearingArrow(_arrow, _arrowParent, baseModel.Movement.CurrBearing, baseModel.Movement.CurrSpeed);
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        UpdateView();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    #endregion
}
