/*
 * Keeps a GUI panel over a ship: each frame the panel goes to the GUI point under the ship's root
 * transform. TransformWorldPosToGUIPos maps a battle-plane point to the GUI camera's world space
 * through the screen, with the given z.
 */
using AstroLords.Battle;
using UnityEngine;

public class GuiPanelAutoPosition : MonoBehaviour
{
    public Transform shipRootTransform;

    [SerializeField]
    private float _z;

    public static Vector3 TransformWorldPosToGUIPos(Vector3 worldPos, float z)
    {
        Camera battleCamera = BattleCameraController.Instance != null ? BattleCameraController.Instance.BattleSceneCamera : Camera.main;
        Camera guiCamera = UICamera.mainCamera != null ? UICamera.mainCamera : UICamera.currentCamera;
        if (battleCamera == null || guiCamera == null)
        {
            return new Vector3(worldPos.x, worldPos.y, z);
        }

        Vector3 screenPos = battleCamera.WorldToScreenPoint(worldPos);
        screenPos.z = 0f;
        Vector3 guiPos = guiCamera.ScreenToWorldPoint(screenPos);
        guiPos.z = z;
        return guiPos;
    }

    private void LateUpdate()
    {
        if (shipRootTransform != null)
        {
            transform.position = TransformWorldPosToGUIPos(shipRootTransform.position, _z);
        }
    }
}
