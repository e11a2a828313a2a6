/*
 * Draws an NGUI sliced sprite in tiled mode by overriding its reported type.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite {
    public override Type type {
        get {
            return Type.Tiled;
        }
    }
}
