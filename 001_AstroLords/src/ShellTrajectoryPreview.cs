/*
 * Draws the predicted path of the current ship's shell as a line while the player aims. The active
 * instance is held in the static Instance. OnEnable creates the LineRenderer half a second later
 * through BattleResourceContainer and sizes the buffers; until that happens, Show does nothing.
 * Each frame, Update either calls Show with the aim from ShipControllingGUI or calls Hide. Show
 * samples BallisticTrajectory or LinearTrajectory at fixed time steps and pushes the points into
 * the renderer.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using Battle;
using UnityEngine;
using AstroLords.Battle;
using Battle.Weapons;
using Battle.TrajectoryMath;

public class ShellTrajectoryPreview : MonoBehaviour
{
    public static ShellTrajectoryPreview Instance
    {
        get;
        private set;
    }

    [SerializeField] private int TimeHorizon = 6000;

    [SerializeField] private int TimeEps = 200;

    private LineRenderer _renderer;

    private int _vertexCount;

	private Vector2[] _positions;
	private long[] _elapsedTimes;

    /// <summary>
    /// This field is static, so it is shared by every instance. Show compares it with
    /// CalcPositionsCount to detect a change in TimeHorizon or TimeEps that requires the buffers to
    /// be reallocated.
    /// </summary>
    private static int PositionsCount;

    public void OnEnable()
    {
        Instance = this;
        
        // The renderer is made after a 0.5 s delay. If BattleResourceContainer is still missing at
        // that point, no renderer exists and Show returns early.
        MonoBehaviourInstance.ExecuteAfterDelay(0.5f, () =>
        {
            if (_renderer == null && BattleResourceContainer.Instance != null)
            {
                _renderer = BattleResourceContainer.Instance.CreateShellTrajectoryPreview();
            }

            if (_renderer == null)
                return;

            Reset(CalcPositionsCount());
        });
    }

    private void OnDisable()
    {
        Instance = null;
    }

    /// <summary>
    /// Reallocates both arrays and the renderer's vertex count together, so the loops in Show can
    /// index positions, times and vertices with the same i.
    /// </summary>
    private void Reset(int positionsCount)
    {
        PositionsCount = positionsCount;

		_positions = new Vector2[PositionsCount];
		_elapsedTimes = new long[PositionsCount];

        for (var i = 0; i < PositionsCount; i++)
        {
			_elapsedTimes[i] = TimeEps * i;
        }

        _renderer.SetVertexCount(PositionsCount);
    }

    private int CalcPositionsCount()
    {
        // With the defaults, 6000 / 200 gives 30 sample points at times 0, 200, …, 5800.
        return TimeHorizon / TimeEps;
    }

    public static void Show(int power, int angle, int slotInd)
    {
        if (BattleInstance.Instance == null || BattleInstance.Instance.shipManager == null ||
                BattleInstance.Instance.shipManager.CurrentShip == null)
        {
            return;
        }

        var ship = BattleInstance.Instance.shipManager.CurrentShip;

        var weapon = ship.WeaponManager[slotInd];

        if (weapon == null)
        {
            return;

        }

        var shootPosition = (Vector2)ship.Position;

        var trajectoryType = ShellConfig.GetTrajectorySettingsType(weapon.Type);
        // Only ballistic and straight shell trajectories are previewed.
        if (trajectoryType != ShellConfig.ShootTrajectorySettingsType.Ballistic &&
                trajectoryType != ShellConfig.ShootTrajectorySettingsType.Straight)
        {
            return;
        }

        if (Instance._renderer == null)
        {
            return;
        }

        var currentPositionsCount = Instance.CalcPositionsCount();
        if (currentPositionsCount != PositionsCount)
        {
            Instance.Reset(currentPositionsCount);
        }

        PositionsCount = currentPositionsCount;

        if (trajectoryType == ShellConfig.ShootTrajectorySettingsType.Ballistic)
        {
            BallisticTrajectory.GetPositions(Instance._elapsedTimes, shootPosition, angle, power, weapon, Instance._positions);
        }
        else
        {
            LinearTrajectory.GetPositions(Instance._elapsedTimes, shootPosition, angle, power, weapon, Instance._positions);
        }

        for (int i = 0; i < Instance._elapsedTimes.Length; ++i)
        {
            Instance._renderer.SetPosition(i, Instance._positions[i]);
        }
        
        if (!Instance._renderer.gameObject.activeSelf)
        {
            Instance._renderer.gameObject.SetActive(true);
        }
        
        if (AstroLords.Battle.BattleCameraController.Instance != null && AstroLords.Battle.BattleCameraController.Instance.BattleSceneCamera != null)
        {
            // The width is proportional to the camera's z: z = -1000 gives -0.01 × -1000 = 10 for
            // both ends of the line.
            float widthByZero = -0.01f;
            float newWidth = widthByZero * AstroLords.Battle.BattleCameraController.Instance.BattleSceneCamera.transform.position.z;
            Instance._renderer.SetWidth(newWidth, newWidth);
        }
    }

    public static void Hide()
    {
        if (Instance != null && Instance._renderer != null && Instance._renderer.gameObject != null && Instance._renderer.gameObject.activeSelf)
        {
            Instance._renderer.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (!AppGlobalVariables.ShowTrajectories)
            return;

        if (BattleInstance.Instance == null || ShipControllingGUI.InstanceWithWeaponSlots == null)
        {
            return;
        }

        // The preview needs a selected weapon, power above zero, targeting mode and a cursor that
        // is not over interface elements; otherwise the line is hidden.
        if ((ShipControllingGUI.SelectedWeapon != null) && (ShipControllingGUI.SelectedPower > 0) && ShipControllingGUI.IsTargeting && !InertialCameraManager.IsCursorOverInterfaces())
        {
            var ship = BattleInstance.Instance.shipManager.CurrentShip;

            Show(ShipControllingGUI.SelectedPower, ShipControllingGUI.SelectedAngle, ShipControllingGUI.SelectedSlotIndex);
        }
        else
        {
            Hide();
        }
    }
}
