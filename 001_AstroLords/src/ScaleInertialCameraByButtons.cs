/*
 * Zoom button handlers that forward each press to the inertial camera of the MainCamera singleton.
 */
using Assets.Scripts.Common;
using UnityEngine;

public class ScaleInertialCameraByButtons : MonoBehaviour
{
    //Метод выполняющийся при нажатии на кнопку приближения
    public void OnZoomInPressed()
    {
        MainCamera.Instance.InertialCamera.OnZoomInPressed();
    }

    //Метод выполняющийся при нажатии на кнопку отдаления
    public void OnZoomOutPressed()
    {
        MainCamera.Instance.InertialCamera.OnZoomOutPressed();
    }
}
