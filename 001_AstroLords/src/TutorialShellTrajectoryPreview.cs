/*
 * Previews a shell path from the local origin. Every frame, in the editor as well as in play,
 * Update redraws the line from the public PowerValue, AngleValue and GravityValue. Values edited
 * in the inspector therefore show at once. The buffers are sized in OnEnable and are resized in
 * Show whenever TimeHorizon / TimeEps changes.
 */
using System;
using Assets.Scripts.AstroLords.Config;
using Battle;
using UnityEngine;
using AstroLords.Battle;
using Battle.Weapons;

[ExecuteInEditMode]
public class TutorialShellTrajectoryPreview : MonoBehaviour
{
    [SerializeField] private int TimeHorizon = 6000;
    
    [SerializeField] private int TimeEps = 200;
    
    [SerializeField] private LineRenderer _renderer;

    public float PowerValue;

    public float AngleValue;

    public Vector2 GravityValue;

    private int _vertexCount;

    private Vector2[] _positions;
    private long[] _elapsedTimes;

    private int PositionsCount;

    public void OnEnable()
    {
        // _renderer must already be assigned in the inspector, because Reset writes to it.
        Reset(CalcPositionsCount());
    }

    private void OnDisable()
    {
    }

    private void Reset(int positionsCount)
    {
        PositionsCount = positionsCount;

        _positions = new Vector2[PositionsCount];
        _elapsedTimes = new long[PositionsCount];

        _renderer.SetVertexCount(PositionsCount);

        for (var i = 0; i < PositionsCount; i++)
        {
            _elapsedTimes[i] = TimeEps * i;
            _renderer.SetPosition(i, Vector3.zero);
        }
    }

    private int CalcPositionsCount()
    {
        return TimeHorizon / TimeEps;
    }

    private void Show(float power, float angle)
    {
        var shootPosition = Vector2.zero;

        var currentPositionsCount = CalcPositionsCount();
        if (currentPositionsCount != PositionsCount)
        {
            Reset(currentPositionsCount);
        }

        PositionsCount = currentPositionsCount;

        var powerW = power * 4;

        // Speed components are rounded to whole numbers. For example, power 10 at 30° gives powerW
        // 40, and the speed becomes (35, 20) from 34.64 and 20.0.
        var speed = new Vector2(
            Mathf.RoundToInt(powerW * Mathf.Cos(Mathf.Deg2Rad * angle)),
            Mathf.RoundToInt(powerW * Mathf.Sin(Mathf.Deg2Rad * angle)));

        for (var i = 0; i < _elapsedTimes.Length; i++)
        {
            _positions[i] = GetPosition(_elapsedTimes[i], shootPosition, speed, GravityValue);
        }

        for (int i = 0; i < _elapsedTimes.Length; ++i)
        {
            _renderer.SetPosition(i, _positions[i]);
        }

        if (!_renderer.gameObject.activeSelf)
        {
            _renderer.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The position is speed·t/1000 plus gravity·t²/2000000, which equals g·(t/1000)²/2. With speed
    /// (35, 20), gravity (0, -10) and t = 1000, the point is (35, 15). Negative times return the
    /// start position.
    /// </summary>
    private static Vector2 GetPosition(long elapsedTime, Vector2 startPosition, Vector2 speed, Vector2 gravity)
    {
        if (elapsedTime < 0)
        {
            return startPosition;
        }

        return gravity * elapsedTime * elapsedTime / 2000000f +
            startPosition + speed * elapsedTime / 1000f;
    }

    public void ShowTrajectoryForShootTip()
    {
    }

    private void Update()
    {
        Show(PowerValue, AngleValue);
    }
}
