/*
 * Adds a sprite widget as a child of a game object, taking its atlas from the sprites already
 * under the parent (the main interface atlas when there are none).
 */
using UnityEngine;

public static class NGUIToolsHelper
{
    public static UISprite AddUISprite(string spriteName, Vector3 scale, Vector3 position, GameObject parent, int depth = 0)
    {
        return Setup(AddChildWith<UISprite>(parent), spriteName, scale, position, parent, depth);
    }

    public static UISlicedSprite AddUISlicedSprite(string spriteName, Vector3 scale, Vector3 position, GameObject parent, int depth = 0)
    {
        return Setup(AddChildWith<UISlicedSprite>(parent), spriteName, scale, position, parent, depth);
    }

    /// <summary>
    /// Creates a new game object named after the component type, gives it the parent's layer and
    /// puts it under the parent's transform before adding the component, so the returned component
    /// already sits in the parent's hierarchy.
    /// </summary>
    private static T AddChildWith<T>(GameObject parent) where T : Component
    {
        var child = new GameObject(typeof(T).Name);
        child.layer = parent.layer;
        child.transform.parent = parent.transform;
        return child.AddComponent<T>();
    }

    private static T Setup<T>(T sprite, string spriteName, Vector3 scale, Vector3 position, GameObject parent, int depth) where T : UISprite
    {
        UISprite sibling = null;
        // The search includes inactive children, so a hidden sibling's atlas still counts; the new
        // sprite is already a child here, so it is skipped explicitly, and the first other sprite
        // that has an atlas wins.
        foreach (UISprite existing in parent.GetComponentsInChildren<UISprite>(true))
        {
            if (existing != sprite && existing.atlas != null)
            {
                sibling = existing;
                break;
            }
        }
        // With no such sibling, the atlas comes from AtlasManager by the main interface atlas
        // name.
        sprite.atlas = sibling != null ? sibling.atlas : AtlasManager.GetAtlasByName(AtlasManager.MainGUIAtlas);
        sprite.spriteName = spriteName;
        sprite.depth = depth;
        // Scale and position are local, relative to the parent.
        sprite.transform.localScale = scale;
        sprite.transform.localPosition = position;
        return sprite;
    }
}
