// Stands in for the FingerGestures input library: finger lists, touch filters and the global tap event, recognised from the engine's mouse input.
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
    public interface IFingerList
    {
        int Count { get; }
    }

    public interface ITouchFilter
    {
        IFingerList Apply(IFingerList touches);
    }

    public class FingerList : IFingerList
    {
        private readonly List<int> _fingerIndices = new List<int>();

        public int Count
        {
            get { return _fingerIndices.Count; }
        }
    }

    public delegate void TapEventHandler(Vector2 fingerPos, int tapCount);

    public static event TapEventHandler OnTap;

    // A press released within this many pixels of where it started is a tap.
    private const float MoveTolerance = 5f;

    private bool _pressed;
    private Vector2 _pressPosition;

    void Update()
    {
        Vector2 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            _pressed = true;
            _pressPosition = position;
        }
        if (_pressed && Input.GetMouseButtonUp(0))
        {
            _pressed = false;
            if ((position - _pressPosition).sqrMagnitude <= MoveTolerance * MoveTolerance && OnTap != null)
            {
                OnTap(position, 1);
            }
        }
    }
}
