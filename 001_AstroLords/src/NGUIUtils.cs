/*
 * Helpers for NGUI widgets: fitting a sprite into a box, alpha and depth over a hierarchy, and
 * setting the sprite or text of the widget on an object. The layer constants are the project's
 * layers for the 2D interface and for 3D objects shown inside it.
 */
using UnityEngine;

public static class NGUIUtils
{
    public const int NGUI_LAYER = 8;
    public const int NGUI_3D_LAYER = 9;

    /// <summary>
    /// Scales the sprite evenly so that it fits into maxX by maxY; with enlarge a smaller sprite
    /// grows to touch the box, otherwise it keeps its size.
    /// </summary>
    public static void ClampSpriteScaleRelatively(UISprite sprite, float maxX, float maxY, bool enlarge = true)
    {
        if (sprite == null)
        {
            return;
        }
        Vector3 scale = sprite.transform.localScale;
        if (scale.x <= 0f || scale.y <= 0f)
        {
            return;
        }
        float factor = Mathf.Min(maxX / scale.x, maxY / scale.y);
        if (factor >= 1f && !enlarge)
        {
            return;
        }
        sprite.transform.localScale = new Vector3(scale.x * factor, scale.y * factor, scale.z);
    }

    public static void setAlpha(UIWidget widget, float alpha)
    {
        if (widget == null)
        {
            return;
        }
        Color color = widget.color;
        color.a = alpha;
        widget.color = color;
    }

    /// <summary>
    /// Sets the alpha of the widget on the object itself.
    /// </summary>
    public static void setAlpha(GameObject gameObject, float alpha)
    {
        if (gameObject != null)
        {
            setAlpha(gameObject.GetComponent<UIWidget>(), alpha);
        }
    }

    public static void setAlphaRecursively(GameObject gameObject, float alpha)
    {
        foreach (UIWidget widget in gameObject.GetComponentsInChildren<UIWidget>(true))
        {
            setAlpha(widget, alpha);
        }
    }

    public static void offsetDepthRecursively(GameObject gameObject, int offset)
    {
        foreach (UIWidget widget in gameObject.GetComponentsInChildren<UIWidget>(true))
        {
            widget.depth += offset;
        }
    }

    public static void setSpriteByName(GameObject gameObject, string spriteName)
    {
        UISprite sprite = gameObject != null ? gameObject.GetComponent<UISprite>() : null;
        if (sprite != null)
        {
            sprite.spriteName = spriteName;
        }
    }

    public static void setText(GameObject gameObject, string text)
    {
        UILabel label = gameObject != null ? gameObject.GetComponent<UILabel>() : null;
        if (label != null)
        {
            label.text = text;
        }
    }
}
