/*
 * Places battle floating notifications by turning a world position into a GUI position.
 */
using UnityEngine;

public class BattleFloatingFadingNotification : FloatingFadingNotification {
    protected override Vector3 TransformToLocalPos(Vector3 pos)
    {
        return GuiPanelAutoPosition.TransformWorldPosToGUIPos(pos, -0.3f);
    }
}
