/*
 * Zoom button handlers that forward each press to the BattleCameraController singleton, which must
 * exist when a button is pressed.
 */
using AstroLords.Battle;
using UnityEngine;

public class ScaleBattleCameraByButtons : MonoBehaviour
{

    //Метод выполняющийся при нажатии на кнопку приближения
    public void OnZoomInPressed()
    {
        BattleCameraController.Instance.OnZoomInPressed();
    }

    //Метод выполняющийся при нажатии на кнопку отдаления
    public void OnZoomOutPressed()
    {
        BattleCameraController.Instance.OnZoomOutPressed();
    }
}
