// Stands in for NGUI's input side: UICamera's event state, event listeners, buttons, checkboxes, sliders, inputs, popup lists, scroll bars and draggable panels, driven by the OnClick/OnPress/OnHover/OnSelect/... messages.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    static readonly List<UICamera> mList = new List<UICamera>();
    static readonly MouseOrTouch mMouse = new MouseOrTouch();
    static GameObject mSel;

    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch = mMouse;
    public static RaycastHit lastHit;
    public static GameObject hoveredObject;

    // The first active UI camera handles events.
    public static UICamera eventHandler
    {
        get
        {
            foreach (UICamera c in mList)
                if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c;
            return null;
        }
    }

    public static Camera mainCamera
    {
        get { UICamera c = eventHandler; return c != null ? c.cachedCamera : null; }
    }

    // Selecting an object tells the old one OnSelect(false) and the new one OnSelect(true).
    public static GameObject selectedObject
    {
        get { return mSel; }
        set
        {
            if (mSel == value) return;
            GameObject old = mSel;
            mSel = value;
            if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (mSel != null && mSel == value) mSel.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static bool IsHighlighted(GameObject go)
    {
        return go != null && hoveredObject == go;
    }

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    void Awake() { if (!mList.Contains(this)) mList.Add(this); }

    void OnDestroy() { mList.Remove(this); }

    void Update()
    {
        if (eventHandler != this) return;
        current = this;
        currentCamera = cachedCamera;
        mMouse.pos = Input.mousePosition;
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject draggedObject);

    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public VectorDelegate onDrag;
    public ObjectDelegate onDrop;

    void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
    void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }
    void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public string functionName;
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    // Receives the call; this object when none is set. Serialized, so a copy of the art keeps it (the host's art tables leave it unset).
    public GameObject target;

    void OnHover(bool isOver)
    {
        if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
    }

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
    }

    void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

    void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

    // Calls functionName on the target (this object when none), passing this object.
    void Send()
    {
        if (string.IsNullOrEmpty(functionName)) return;
        if (target == null) target = gameObject;
        if (includeChildren)
        {
            foreach (Transform t in target.GetComponentsInChildren<Transform>())
                t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}

public class UIButtonColor : MonoBehaviour
{
    public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
    public Color pressed = Color.grey;
    public float duration = 0.2f;

    protected Color mColor = Color.white;
    protected bool mInitDone;
    bool mStarted, mHighlighted;

    // The object whose widget is tinted; this object when none is set.
    public GameObject tweenTarget { get; set; }

    public Color defaultColor
    {
        get { if (!mInitDone) Init(); return mColor; }
        set { if (!mInitDone) Init(); mColor = value; }
    }

    void Start() { mStarted = true; if (!mInitDone) Init(); }

    protected virtual void OnEnable() { if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject)); }

    protected virtual void OnDisable()
    {
        if (!mInitDone || tweenTarget == null) return;
        TweenColor tc = NGUITools.Existing<TweenColor>(tweenTarget);
        if (tc != null) { tc.color = mColor; tc.enabled = false; }
    }

    protected void Init()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget widget = NGUITools.Existing<UIWidget>(tweenTarget);
        if (widget != null) mColor = widget.color;
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!enabled) return;
        if (!mInitDone) Init();
        TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
    }

    protected virtual void OnHover(bool isOver)
    {
        if (!enabled) return;
        if (!mInitDone) Init();
        TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
        mHighlighted = isOver;
    }
}

public class UIButton : UIButtonColor
{
    public Color disabledColor = Color.grey;

    bool mEnabled = true;

    // Enabled while its collider is; an object without a collider keeps the flag itself.
    public bool isEnabled
    {
        get { Collider col = NGUITools.Existing<Collider>(gameObject); return col != null ? col.enabled : mEnabled; }
        set
        {
            Collider col = NGUITools.Existing<Collider>(gameObject);
            bool was = isEnabled;
            mEnabled = value;
            if (col != null) col.enabled = value;
            if (was != value) UpdateColor(value);
        }
    }

    protected override void OnEnable()
    {
        if (isEnabled) base.OnEnable();
        else UpdateColor(false);
    }

    protected override void OnPress(bool isPressed) { if (isEnabled) base.OnPress(isPressed); }

    protected override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }

    void UpdateColor(bool shouldBeEnabled)
    {
        if (!mInitDone) Init();
        TweenColor.Begin(tweenTarget, duration, shouldBeEnabled ? defaultColor : disabledColor);
    }
}

// Swaps its sprite on hover and press; the game only holds it, so it has no members of its own.
public class UIImageButton : MonoBehaviour
{
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);

    public bool startsChecked = true;
    public bool optionCanBeNone;
    public string functionName = "OnActivate";
    public OnStateChange onStateChange;

    // The state itself; isChecked also reports changes.
    [System.NonSerialized] public bool mChecked = true;
    bool mStarted;

    // Boxes under the same root form a radio group.
    public Transform radioButtonRoot { get; set; }

    // Receives functionName with the new state; this object when none is set at start.
    public GameObject eventReceiver { get; set; }

    // In a radio group (radioButtonRoot set) a checked box can't be unchecked by itself unless optionCanBeNone.
    public bool isChecked
    {
        get { return mChecked; }
        set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
    }

    protected virtual void Start()
    {
        if (eventReceiver == null) eventReceiver = gameObject;
        mChecked = !startsChecked;
        mStarted = true;
        Set(startsChecked);
    }

    public void OnClick() { if (enabled) isChecked = !isChecked; }

    // Before Start the state is only remembered; after it, a change unchecks the rest of the radio group
    // and is reported to onStateChange and to eventReceiver's functionName.
    void Set(bool state)
    {
        if (!mStarted)
        {
            mChecked = state;
            startsChecked = state;
            return;
        }
        if (mChecked == state) return;

        if (radioButtonRoot != null && state)
        {
            foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
                if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
        }

        mChecked = state;
        if (onStateChange != null) onStateChange(mChecked);
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIToggle : UICheckbox
{
}

public class UISlider : MonoBehaviour
{
    public delegate void OnValueChange(float val);

    public string functionName = "OnSliderChange";
    public OnValueChange onValueChange;
    public int numberOfSteps;

    float rawValue = 1f;
    Vector2 mSize = Vector2.zero;

    // Receives functionName with the new value. Serialized, so a copy of the art keeps it (the host's art tables set it).
    public GameObject eventReceiver;

    // The value in 0..1, snapped to the nearest step when there are steps.
    public float sliderValue
    {
        get
        {
            float val = rawValue;
            if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return val;
        }
        set { Set(value, false); }
    }

    public Vector2 fullSize { get { return mSize; } set { if (mSize != value) { mSize = value; ForceUpdate(); } } }

    // After a change of size: the current value is applied and reported again.
    public void ForceInit() { Set(rawValue, true); }

    // Reports the current value again.
    public void ForceUpdate() { Set(rawValue, true); }

    void Start() { Set(rawValue, true); }

    // As NGUI's: a press or drag over the slider sets its value from the pointer's place along its full size
    // (its collider's where none is given), from its left edge.
    void OnPress(bool pressed) { if (enabled && pressed) UpdateDrag(); }

    void OnDrag(Vector2 delta) { if (enabled) UpdateDrag(); }

    void UpdateDrag()
    {
        BoxCollider col = GetComponent<BoxCollider>();
        if (UICamera.currentCamera == null || (mSize == Vector2.zero && col == null)) return;
        Vector2 size = mSize != Vector2.zero ? mSize : (Vector2)col.size;
        float left = (col != null ? col.center.x : 0f) - size.x * 0.5f;
        Vector3 cursor = transform.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos));
        Set((cursor.x - left) / size.x, false);
    }

    void Set(float input, bool force)
    {
        float val = Mathf.Clamp01(input);
        if (val < 0.001f) val = 0f;
        float prevStep = sliderValue;
        rawValue = val;
        float nextStep = sliderValue;
        if (!force && prevStep == nextStep) return;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, nextStep, SendMessageOptions.DontRequireReceiver);
        if (onValueChange != null) onValueChange(nextStep);
    }
}

public class UIInput : MonoBehaviour
{
    public delegate char Validator(string currentText, char nextChar);
    public delegate void OnSubmit(string inputString);

    public UILabel label;
    public int maxChars;
    public string caratChar = "|";
    public Validator validator;
    public Color activeColor = Color.white;
    public string functionName = "OnSubmit";
    public OnSubmit onSubmit;

    string mText = "";
    string mDefaultText = "";
    Color mDefaultColor = Color.white;
    bool mDoInit = true;

    // Receives functionName with the text on a change and on submit (this object on submit when none is set).
    // Serialized, so a copy of the art keeps it (the host's art tables set it).
    public GameObject eventReceiver;

    // Shown by the label while the input is empty and not selected.
    public string defaultText
    {
        get { if (mDoInit) Init(); return mDefaultText; }
        set
        {
            if (mDoInit) Init();
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    public string text
    {
        get { if (mDoInit) Init(); return mText; }
        set
        {
            if (mDoInit) Init();
            mText = value ?? "";
            UpdateLabel();
        }
    }

    public bool selected
    {
        get { return UICamera.selectedObject == gameObject; }
        set
        {
            if (!value && UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
            else if (value) UICamera.selectedObject = gameObject;
        }
    }

    // Takes the label below when none is set; the label's text at start is the default text.
    void Init()
    {
        if (!mDoInit) return;
        mDoInit = false;
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label != null)
        {
            mDefaultText = label.text;
            mDefaultColor = label.color;
        }
    }

    void Awake() { Init(); }

    void OnSelect(bool isSelected)
    {
        if (mDoInit) Init();
        if (label != null && enabled && gameObject.activeInHierarchy) UpdateLabel();
    }

    // While selected, typed characters are appended; backspace removes, enter submits.
    void Update()
    {
        if (!selected) return;
        string typed = Input.inputString;
        if (!string.IsNullOrEmpty(typed)) Append(typed);
    }

    void Append(string input)
    {
        bool changed = false;
        foreach (char ch in input)
        {
            if (ch == '\b')
            {
                if (mText.Length > 0) { mText = mText.Substring(0, mText.Length - 1); changed = true; }
            }
            else if (ch == '\r' || ch == '\n')
            {
                if (changed) AfterChange();
                Submit();
                return;
            }
            else if (ch >= ' ')
            {
                char c = ch;
                if (validator != null) c = validator(mText, c);
                if (c == 0) continue;
                if (maxChars > 0 && mText.Length >= maxChars) continue;
                mText += c;
                changed = true;
            }
        }
        if (changed) AfterChange();
    }

    // A change is told to this object and, with the text, to the receiver the art gives.
    void AfterChange()
    {
        UpdateLabel();
        SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
        if (eventReceiver != null) eventReceiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
    }

    // Reports the text to onSubmit and to eventReceiver's functionName (this object when none), then deselects.
    void Submit()
    {
        if (onSubmit != null) onSubmit(mText);
        (eventReceiver ?? gameObject).SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
        selected = false;
    }

    void UpdateLabel()
    {
        if (label == null) return;
        if (selected)
        {
            label.text = mText + caratChar;
            label.color = activeColor;
        }
        else if (string.IsNullOrEmpty(mText))
        {
            label.text = mDefaultText;
            label.color = mDefaultColor;
        }
        else
        {
            label.text = mText;
            label.color = activeColor;
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public delegate void OnSelectionChange(string item);

    public List<string> items = new List<string>();
    public string functionName = "OnSelectionChange";
    public OnSelectionChange onSelectionChange;

    string mSelectedItem;

    // Receives functionName with the chosen item.
    public GameObject eventReceiver { get; set; }

    // Choosing another item reports it to eventReceiver's functionName and to onSelectionChange.
    public string selection
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (mSelectedItem == null) return;
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
            if (onSelectionChange != null) onSelectionChange(mSelectedItem);
        }
    }

    void Start()
    {
        if (string.IsNullOrEmpty(mSelectedItem) && items.Count > 0) selection = items[0];
    }
}

public class UIScrollBar : MonoBehaviour
{
    float mScroll;
    float mSize = 1f;

    public float scrollValue
    {
        get { return mScroll; }
        set
        {
            mScroll = Mathf.Clamp01(value);
        }
    }

    // The visible part of the content, 0..1.
    public float barSize
    {
        get { return mSize; }
        set
        {
            mSize = Mathf.Clamp01(value);
        }
    }
}

// Moves an object while it is dragged; nothing here drags, so it only holds its enabled state.
public class UIDragObject : MonoBehaviour
{
}

public class UIDragPanelContents : MonoBehaviour
{
    // The panel scrolled by dragging this object; the nearest one above when none is set.
    public UIDraggablePanel draggablePanel { get; set; }

    void Start()
    {
        if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
    }
}

public class UIDraggablePanel : MonoBehaviour
{
    public Vector2 relativePositionOnReset = Vector2.zero;
    public UIScrollBar horizontalScrollBar;
    public UIScrollBar verticalScrollBar;

    UIPanel mPanel;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
                if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    // Bounds of the content in the panel's local space.
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    // Moves the content, keeping the clipping rectangle over the same place on screen.
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector4 cr = panel.clipRange;
        cr.x -= relative.x;
        cr.y -= relative.y;
        panel.clipRange = cr;
        UpdateScrollbars();
    }

    // Moves the content back inside the clipping rectangle: at once, or by a spring.
    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
        if (constraint.magnitude <= 0.001f) return false;
        if (instant)
        {
            MoveRelative(constraint);
        }
        else
        {
            SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
        }
        return true;
    }

    // Places the content at relativePositionOnReset: (0, 0) shows its top left corner.
    public void ResetPosition()
    {
        SpringPanel sp = NGUITools.Existing<SpringPanel>(gameObject);
        if (sp != null) sp.enabled = false;
        SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y);
    }

    public void SetDragAmount(float x, float y)
    {
        Bounds b = bounds;
        Vector4 cr = panel.clipRange;
        if (b.size.x <= 0f && b.size.y <= 0f) return;
        if (cr.z <= 0f || cr.w <= 0f) return;
        float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
        Vector3 offset = Vector3.zero;
        if (b.size.x > cr.z)
        {
            float left = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
            offset.x = cr.x - left;
        }
        else offset.x = (cr.x - hx) - b.min.x;
        if (b.size.y > cr.w)
        {
            float top = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
            offset.y = cr.y - top;
        }
        else offset.y = (cr.y + hy) - b.max.y;
        MoveRelative(offset);
    }

    // Scroll bars show which part of the content is visible.
    public void UpdateScrollbars()
    {
        Vector4 cr = panel.clipRange;
        Bounds b = bounds;
        if (cr.z <= 0f || cr.w <= 0f) return;
        if (horizontalScrollBar != null) UpdateBar(horizontalScrollBar, b.min.x, b.max.x, cr.x - cr.z * 0.5f, cr.x + cr.z * 0.5f, false);
        if (verticalScrollBar != null) UpdateBar(verticalScrollBar, b.min.y, b.max.y, cr.y - cr.w * 0.5f, cr.y + cr.w * 0.5f, true);
    }

    static void UpdateBar(UIScrollBar bar, float contentMin, float contentMax, float viewMin, float viewMax, bool fromTop)
    {
        float content = contentMax - contentMin;
        float view = viewMax - viewMin;
        if (content <= view || content <= 0f)
        {
            bar.barSize = 1f;
            bar.scrollValue = 0f;
            return;
        }
        bar.barSize = view / content;
        float hidden = content - view;
        bar.scrollValue = fromTop ? (contentMax - viewMax) / hidden : (viewMin - contentMin) / hidden;
    }
}
