// Stands in for NGUI's widgets (UIWidget, UISprite and its sliced/filled kinds, UILabel, UITexture), atlases, fonts and panels: they hold their state and draw nothing.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    Color mColor = Color.white;
    Pivot mPivot = Pivot.Center;
    int mDepth;
    UIPanel mPanel;
    Material mMat;

    public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; MarkAsChanged(); } } }
    public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
    public Pivot pivot { get { return mPivot; } set { if (mPivot != value) { mPivot = value; MarkAsChanged(); } } }
    public int depth { get { return mDepth; } set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } } }

    // The panel that clips this widget: the nearest one above it, made on the top object when there is none.
    public UIPanel panel
    {
        get { if (mPanel == null) mPanel = UIPanel.Find(transform, true); return mPanel; }
        set { mPanel = value; }
    }

    public virtual Material material { get { return mMat; } set { mMat = value; } }

    public virtual Texture mainTexture
    {
        get { Material mat = material; return mat != null ? mat.mainTexture : null; }
        set { Material mat = material; if (mat != null) mat.mainTexture = value; }
    }

    // Size in local units before the transform's scale: sprites and textures are one unit, scaled to pixels.
    public virtual Vector2 relativeSize { get { return Vector2.one; } }

    // Where the rectangle lies against the widget's position, in sizes: x is 0, -0.5 or -1 for a left, centre or
    // right pivot; y is 0, 0.5 or 1 for a top, centre or bottom pivot.
    internal Vector2 pivotOffset
    {
        get
        {
            Vector2 v = Vector2.zero;
            if (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom) v.x = -0.5f;
            else if (mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight) v.x = -1f;
            if (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right) v.y = 0.5f;
            else if (mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight) v.y = 1f;
            return v;
        }
    }

    // The four corners of the widget's rectangle in its own local space.
    internal void GetLocalCorners(out Vector3 min, out Vector3 max)
    {
        Vector2 size = relativeSize;
        Vector2 offset = pivotOffset;
        float x0 = offset.x * size.x;
        float y0 = (offset.y - 1f) * size.y;
        min = new Vector3(x0, y0, 0f);
        max = new Vector3(x0 + size.x, y0 + size.y, 0f);
    }

    // Asks for a redraw; nothing is drawn.
    public virtual void MarkAsChanged() { }

    // Each frame: after a move to another parent the panel is looked up again.
    public virtual void Update()
    {
        if (mPanel != null && !transform.IsChildOf(mPanel.transform)) mPanel = null;
    }

    // Sizes the widget to its image's pixels; a plain widget has no image.
    public virtual void MakePixelPerfect() { }

    // Called when the widget moved to another parent: its panel is looked up again.
    internal void CheckParent() { mPanel = null; }
}

public class UIAtlas : MonoBehaviour
{
    public class Sprite
    {
        public string name = "";
        public Rect outer = new Rect(0f, 0f, 1f, 1f);
    }

    List<Sprite> mSprites = new List<Sprite>();
    readonly Dictionary<string, Sprite> mPlaceholderSprites = new Dictionary<string, Sprite>();

    public Material spriteMaterial { get; set; }
    public List<Sprite> spriteList { get { return mSprites; } set { mSprites = value ?? new List<Sprite>(); } }

    // An atlas with no sprite list is a placeholder and knows every name.
    public Sprite GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (Sprite s in mSprites) if (s.name == name) return s;
        if (mSprites.Count > 0) return null;
        Sprite sp;
        if (!mPlaceholderSprites.TryGetValue(name, out sp))
        {
            sp = new Sprite { name = name };
            mPlaceholderSprites.Add(name, sp);
        }
        return sp;
    }
}

public class BMFont
{
    int mSize = 16;
    public int charSize { get { return mSize; } set { mSize = value; } }
}

public class UIFont : MonoBehaviour
{
    readonly BMFont mFont = new BMFont();
    int mSpacingY;

    public BMFont bmFont { get { return mFont; } }
    public int size { get { return mFont.charSize; } }
    public int verticalSpacing { get { return mSpacingY; } set { mSpacingY = value; } }
    public Material material { get; set; }
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled }

    [SerializeField] UIAtlas mAtlas; // the art's atlas, kept by a copy
    string mSpriteName = "";
    Type mType = Type.Simple;
    float mFillAmount = 1f;

    public virtual Type type { get { return mType; } set { if (mType != value) { mType = value; MarkAsChanged(); } } }

    public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; MarkAsChanged(); } } }

    public string spriteName
    {
        get { return mSpriteName; }
        set { value = value ?? ""; if (mSpriteName != value) { mSpriteName = value; MarkAsChanged(); } }
    }

    public UIAtlas.Sprite sprite { get { return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null; } }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; MarkAsChanged(); } }
    }

    public override Material material
    {
        get { return mAtlas != null ? mAtlas.spriteMaterial : base.material; }
        set { base.material = value; }
    }

    // A simple or filled sprite takes its sprite's pixel size as its scale.
    public override void MakePixelPerfect()
    {
        UIAtlas.Sprite sp = sprite;
        Type t = type;
        if (sp == null || (t != Type.Simple && t != Type.Filled)) return;
        if (sp.outer.width <= 1f || sp.outer.height <= 1f) return;
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(Mathf.Round(sp.outer.width), Mathf.Round(sp.outer.height), scale.z);
    }
}

public class UISlicedSprite : UISprite
{
    public override Type type { get { return Type.Sliced; } }
}

public class UIFilledSprite : UISprite
{
    public override Type type { get { return Type.Filled; } }
}

public class UILabel : UIWidget
{
    // Glyph advance of one character in relative units (a font's size is one unit high).
    const float CharWidth = 0.5f;

    string mText = "";
    bool mPassword, mShrinkToFit;

    public UIFont font { get; set; }

    public string text
    {
        get { return mText; }
        set { value = value ?? ""; if (mText != value) { mText = value; MarkAsChanged(); } }
    }

    public bool password { get { return mPassword; } set { if (mPassword != value) { mPassword = value; MarkAsChanged(); } } }
    public bool shrinkToFit { get { return mShrinkToFit; } set { if (mShrinkToFit != value) { mShrinkToFit = value; MarkAsChanged(); } } }

    // The text as shown: a password is shown as stars.
    public string processedText
    {
        get { return mPassword ? new string('*', mText.Length) : mText; }
    }

    // Columns and lines of the shown text, colour codes left out; at least one by one.
    public override Vector2 relativeSize
    {
        get
        {
            string[] lines = StripEncoding(processedText).Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.TrimEnd('\r').Length);
            return new Vector2(Mathf.Max(1f, longest * CharWidth), Mathf.Max(1f, lines.Length));
        }
    }

    public override Material material
    {
        get { return font != null ? font.material : base.material; }
        set { base.material = value; }
    }

    // Leaves out the [RRGGBB] and [-] colour codes.
    internal static string StripEncoding(string s)
    {
        if (s.IndexOf('[') < 0) return s;
        var sb = new StringBuilder(s.Length);
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '[')
            {
                if (i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') { i += 2; continue; }
                if (i + 7 < s.Length && s[i + 7] == ']' && IsHex(s, i + 1, 6)) { i += 7; continue; }
            }
            sb.Append(s[i]);
        }
        return sb.ToString();
    }

    static bool IsHex(string s, int start, int count)
    {
        for (int i = start; i < start + count; i++)
            if (!Uri.IsHexDigit(s[i])) return false;
        return true;
    }
}

public class UITexture : UIWidget
{
    Texture mTexture;
    Shader mShader;

    public Shader shader
    {
        get
        {
            if (mShader != null) return mShader;
            Material mat = base.material;
            return mat != null ? mat.shader : Shader.Find("Unlit/Transparent Colored");
        }
        set { mShader = value; Material mat = base.material; if (mat != null && value != null) mat.shader = value; }
    }

    public override Texture mainTexture
    {
        get
        {
            if (mTexture != null) return mTexture;
            Material mat = base.material;
            return mat != null ? mat.mainTexture : null;
        }
        set
        {
            mTexture = value;
            Material mat = base.material;
            if (mat != null) mat.mainTexture = value;
            MarkAsChanged();
        }
    }

    // Takes the texture's pixel size as the scale.
    public override void MakePixelPerfect()
    {
        Texture tex = mainTexture;
        if (tex == null || tex.width <= 0 || tex.height <= 0) return;
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(tex.width, tex.height, scale.z);
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    Vector4 mClipRange = Vector4.zero;

    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

    // Clipping rectangle in the panel's local space: centre x, y and size z, w.
    public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

    bool Clips { get { return mClipping != UIDrawCall.Clipping.None && mClipRange.z > 0f && mClipRange.w > 0f; } }

    // Whether the centre of the widget's rectangle lies inside the clipping rectangle.
    public bool IsVisibleByCenter(UIWidget w)
    {
        if (w == null || !Clips) return true;
        Vector3 min, max;
        w.GetLocalCorners(out min, out max);
        Vector3 center = transform.InverseTransformPoint(w.transform.TransformPoint((min + max) * 0.5f));
        return IsInside(center);
    }

    bool IsInside(Vector3 p)
    {
        return Mathf.Abs(p.x - mClipRange.x) <= mClipRange.z * 0.5f && Mathf.Abs(p.y - mClipRange.y) <= mClipRange.w * 0.5f;
    }

    // How far content with the given local bounds must move to sit inside the clipping rectangle.
    internal Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        if (!Clips) return Vector3.zero;
        float halfX = mClipRange.z * 0.5f, halfY = mClipRange.w * 0.5f;
        Vector2 areaMin = new Vector2(mClipRange.x - halfX, mClipRange.y - halfY);
        Vector2 areaMax = new Vector2(mClipRange.x + halfX, mClipRange.y + halfY);
        return new Vector3(ConstrainAxis(min.x, max.x, areaMin.x, areaMax.x), ConstrainAxis(min.y, max.y, areaMin.y, areaMax.y), 0f);
    }

    // Content larger than the area keeps its top/left edge at the area's; smaller content stays inside.
    static float ConstrainAxis(float min, float max, float areaMin, float areaMax)
    {
        if (max - min > areaMax - areaMin)
        {
            if (min > areaMin) return areaMin - min;
            if (max < areaMax) return areaMax - max;
            return 0f;
        }
        if (min < areaMin) return areaMin - min;
        if (max > areaMax) return areaMax - max;
        return 0f;
    }

    // The nearest panel at or above the transform; when there is none, one is added to the top object.
    public static UIPanel Find(Transform trans, bool createIfMissing)
    {
        if (trans == null) return null;
        Transform t = trans;
        while (true)
        {
            UIPanel p = NGUITools.Existing<UIPanel>(t.gameObject);
            if (p != null) return p;
            if (t.parent == null) break;
            t = t.parent;
        }
        return createIfMissing && t != trans ? t.gameObject.AddComponent<UIPanel>() : null;
    }
}
