/*
 * Zoom buttons for an orbiting camera that change its IdealDistance by a fixed step in each
 * direction.
 */
using UnityEngine;

public class ScaleDragOrbitByButtons : MonoBehaviour
{
    [SerializeField] private ExtendedTBDragOrbit _camera;

    [SerializeField] private float _zoomButtonScrollAmount = 1f;

    private void Start()
    {
        // Falls back to the drag orbit on the main camera when none is assigned in the Inspector.
        if (_camera == null)
        {
            _camera = Camera.main.GetComponent<ExtendedTBDragOrbit>();
        }
    }

    //Метод выполняющийся при нажатии на кнопку приближения
    public void OnZoomInPressed()
    {
        // A smaller distance zooms in; with the default step of 1, a distance of 10 becomes 9.
        _camera.IdealDistance -= _zoomButtonScrollAmount;
    }

    //Метод выполняющийся при нажатии на кнопку отдаления
    public void OnZoomOutPressed()
    {
        _camera.IdealDistance += _zoomButtonScrollAmount;
    }
}
