// Stands in for NGUI's layout components: UITable and UIGrid (which place their children), UIRoot (screen scaling settings), UIStretch and UIAnchor.
using System.Collections.Generic;
using UnityEngine;

// A table or grid that can be asked to lay out its children.
public interface IRepositionable
{
    void Reposition();
    void RepositionNow();
    bool RepositionSceduled { get; }
    GameObject GetGameObject();
}

// What UITable and UIGrid share: which children they place, and when.
public abstract class UILayoutBase : MonoBehaviour, IRepositionable
{
    public delegate void OnReposition();

    public bool sorted;
    public bool hideInactive = true;
    public bool repositionNow;
    public OnReposition onReposition;

    bool mStarted;
    bool mRequested;

    // Whether a layout has been asked for through RepositionNow.
    public bool RepositionSceduled { get { return mRequested; } }

    public GameObject GetGameObject() { return gameObject; }

    // Lays the children out now if started, otherwise at start.
    public void RepositionNow()
    {
        mRequested = true;
        if (mStarted) Reposition();
        else repositionNow = true;
    }

    // The children to place, in order: by name when sorted, else as they stand; inactive ones left out when hideInactive.
    protected List<Transform> Children
    {
        get
        {
            var list = new List<Transform>();
            Transform t = transform;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child != null && (!hideInactive || child.gameObject.activeSelf)) list.Add(child);
            }
            if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
            return list;
        }
    }

    protected virtual void Start()
    {
        mStarted = true;
        Reposition();
    }

    void LateUpdate()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }
        repositionNow = false;
        Place(Children);
        UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
        if (drag != null) drag.UpdateScrollbars();
        if (onReposition != null) onReposition();
    }

    protected abstract void Place(List<Transform> children);
}

public class UITable : UILayoutBase
{
    public enum Direction { Down, Up }

    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;

    // Rows of `columns` cells (one column when 0): each column as wide as its widest child, each row as high
    // as its highest, starting at the table's origin and growing right and down (or up).
    protected override void Place(List<Transform> children)
    {
        int count = children.Count;
        if (count == 0) return;
        int cols = columns > 0 ? Mathf.Min(columns, count) : 1;
        int rows = (count + cols - 1) / cols;

        var bounds = new Bounds[count];
        var colWidth = new float[cols];
        var rowHeight = new float[rows];
        for (int i = 0; i < count; i++)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(children[i]);
            Vector3 scale = children[i].localScale;
            b.SetMinMax(Vector3.Scale(b.min, scale), Vector3.Scale(b.max, scale));
            bounds[i] = b;
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
        }

        float y = 0f;
        for (int r = 0; r < rows; r++)
        {
            float x = 0f;
            for (int c = 0; c < cols; c++)
            {
                int i = r * cols + c;
                if (i >= count) break;
                Bounds b = bounds[i];
                Vector3 pos = children[i].localPosition;
                pos.x = x + padding.x - b.min.x;
                if (direction == Direction.Down) pos.y = -(y + padding.y) - b.max.y;
                else pos.y = y + padding.y - b.min.y;
                children[i].localPosition = pos;
                x += colWidth[c] + padding.x * 2f;
            }
            y += rowHeight[r] + padding.y * 2f;
        }
    }
}

public class UIGrid : UILayoutBase
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    // Cells of cellWidth by cellHeight: along a row (or column) until maxPerLine, then the next line.
    protected override void Place(List<Transform> children)
    {
        int x = 0, y = 0;
        foreach (Transform t in children)
        {
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

    public static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    // Factor from screen pixels to this root's units for a screen of the given height.
    public float GetPixelSizeAdjustment(int height)
    {
        height = Mathf.Max(2, height);
        if (scalingStyle == Scaling.FixedSize) return (float)manualHeight / height;
        if (height < minimumHeight) return (float)minimumHeight / height;
        if (height > maximumHeight) return (float)maximumHeight / height;
        return 1f;
    }

    public float pixelSizeAdjustment { get { return GetPixelSizeAdjustment(Screen.height); } }

    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        return root != null ? root.pixelSizeAdjustment : 1f;
    }

    void Awake() { list.Add(this); }

    void OnDestroy() { list.Remove(this); }

    // A unit of its objects is a pixel of its active height, which its orthographic camera of size 1 spans.
    void Update()
    {
        float size = 2f / (Mathf.Max(2, Screen.height) * pixelSizeAdjustment);
        if (transform.localScale.x != size) transform.localScale = new Vector3(size, size, size);
    }
}

public class UIStretch : MonoBehaviour
{
    public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight }

    public Style style = Style.None;
    public Vector2 relativeSize = Vector2.one;

    // The widget whose size is stretched over.
    public UIWidget widgetContainer { get; set; }

    // Takes the container widget's size, times relativeSize, as the scale.
    void Update()
    {
        if (style == Style.None || widgetContainer == null) return;
        Vector3 size = Vector3.Scale(widgetContainer.transform.localScale, new Vector3(widgetContainer.relativeSize.x, widgetContainer.relativeSize.y, 1f));
        Vector3 scale = transform.localScale;
        if (style == Style.BasedOnHeight)
        {
            scale.x = relativeSize.x * size.y;
            scale.y = relativeSize.y * size.y;
        }
        else
        {
            if (style == Style.Both || style == Style.Horizontal) scale.x = relativeSize.x * size.x;
            if (style == Style.Both || style == Style.Vertical) scale.y = relativeSize.y * size.y;
        }
        if (transform.localScale != scale) transform.localScale = scale;
    }
}

// Keeps an object at a screen side; nothing is drawn, so it only holds its enabled state.
public class UIAnchor : MonoBehaviour
{
}
