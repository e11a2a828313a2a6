// Stands in for NGUI's tweens (UITweener, TweenAlpha, TweenColor, TweenPosition, TweenScale), UIButtonTween and SpringPanel: they step on the engine's frame loop and report when finished.
using AnimationOrTween;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float duration = 1f;
    public string callWhenFinished;
    public OnFinished onFinished;

    float mDuration;
    float mAmountPerDelta = 1f;
    float mFactor;

    // Change of the factor per second: positive forward, negative in reverse.
    float amountPerDelta
    {
        get
        {
            if (mDuration != duration || mAmountPerDelta == 0f)
            {
                mDuration = duration;
                float a = duration > 0f ? 1f / duration : 1000f;
                mAmountPerDelta = mAmountPerDelta < 0f ? -a : a;
            }
            return mAmountPerDelta;
        }
    }

    // Receives callWhenFinished with the tween when it ends.
    public GameObject eventReceiver { get; set; }

    public Direction direction { get { return amountPerDelta < 0f ? Direction.Reverse : Direction.Forward; } }

    // Advances by the frame's time; a Once tween that reaches its end applies it, reports and disables itself.
    protected virtual void Update()
    {
        // Steps on Time.deltaTime, so a time scale of zero halts every tween; NGUI's UITweener
        // steps on real time by default (its ignoreTimeScale flag) and also has a start delay and
        // an animation curve, which this stub lacks.
        mFactor += amountPerDelta * Time.deltaTime;

        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -amountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -amountPerDelta;
            }
        }

        if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            if (onFinished != null) onFinished(this);
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
            if ((mFactor == 1f && amountPerDelta > 0f) || (mFactor == 0f && amountPerDelta < 0f)) enabled = false;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    // Applies the value at the given point (0..1) through the easing method.
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = Mathf.Sin(0.5f * Mathf.PI * val);
                break;
            case Method.EaseInOut:
                val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
                break;
            case Method.BounceIn:
                val = Bounce(val);
                break;
            case Method.BounceOut:
                val = 1f - Bounce(1f - val);
                break;
        }
        OnUpdate(val, isFinished);
    }

    static float Bounce(float val)
    {
        if (val < 0.363636f) return 7.5685f * val * val;
        if (val < 0.727272f) { val -= 0.545454f; return 7.5625f * val * val + 0.75f; }
        if (val < 0.909090f) { val -= 0.818181f; return 7.5625f * val * val + 0.9375f; }
        val -= 0.9545454f;
        return 7.5625f * val * val + 0.984375f;
    }

    protected virtual void OnUpdate(float factor, bool isFinished) { }

    // Plays forward or in reverse from where the tween stands.
    public void Play(bool forward)
    {
        float a = Mathf.Abs(amountPerDelta);
        mAmountPerDelta = forward ? a : -a;
        enabled = true;
        Update();
    }

    // Goes back to the start of the current direction and applies it.
    public void Reset()
    {
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void Toggle()
    {
        float a = Mathf.Abs(amountPerDelta);
        mAmountPerDelta = mFactor > 0f ? -a : a;
        enabled = true;
    }

    // Gets or adds a tween of type T on the object and starts it from the beginning, forward, once.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIWidget mWidget;
    UIPanel mPanel;
    float mPanelAlpha = 1f;

    // The alpha of the widget on this object, or of the whole panel.
    public float alpha
    {
        get
        {
            Find();
            return mWidget != null ? mWidget.alpha : mPanelAlpha;
        }
        set
        {
            Find();
            if (mWidget != null) mWidget.alpha = value;
            else if (mPanel != null)
            {
                mPanelAlpha = value;
                foreach (UIWidget w in mPanel.GetComponentsInChildren<UIWidget>(true)) w.alpha = value;
            }
        }
    }

    void Find()
    {
        if (mWidget != null || mPanel != null) return;
        mWidget = NGUITools.Existing<UIWidget>(gameObject);
        if (mWidget == null) mPanel = NGUITools.Existing<UIPanel>(gameObject);
    }

    protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget mWidget;
    Color mColor = Color.white;

    // The colour of the widget on this object.
    public Color color
    {
        get
        {
            // Only a widget on this object takes the colour; NGUI's TweenColor also drives a light
            // or a renderer's material, while here an object without a widget just keeps the value
            // in mColor.
            if (mWidget == null) mWidget = NGUITools.Existing<UIWidget>(gameObject);
            return mWidget != null ? mWidget.color : mColor;
        }
        set
        {
            if (mWidget == null) mWidget = NGUITools.Existing<UIWidget>(gameObject);
            mColor = value;
            if (mWidget != null) mWidget.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.color;
        comp.to = color;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

public class UIButtonTween : MonoBehaviour
{
    public Trigger trigger = Trigger.OnClick;
    public Direction playDirection = Direction.Forward;
    public string callWhenFinished;
    public UITweener.OnFinished onFinished;

    // The object whose tweens are played; this object when none is set.
    public GameObject tweenTarget { get; set; }

    // Receives callWhenFinished from the played tweens.
    public GameObject eventReceiver { get; set; }

    void Start()
    {
        if (tweenTarget == null) tweenTarget = gameObject;
    }

    void OnHover(bool isOver)
    {
        if (enabled && (trigger == Trigger.OnHover || (trigger == Trigger.OnHoverTrue && isOver) || (trigger == Trigger.OnHoverFalse && !isOver)))
            Play(isOver);
    }

    void OnPress(bool isPressed)
    {
        if (enabled && (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed)))
            Play(isPressed);
    }

    public void OnClick() { if (enabled && trigger == Trigger.OnClick) Play(true); }

    void OnDoubleClick() { if (enabled && trigger == Trigger.OnDoubleClick) Play(true); }

    void OnSelect(bool isSelected)
    {
        if (enabled && (trigger == Trigger.OnSelect || (trigger == Trigger.OnSelectTrue && isSelected) || (trigger == Trigger.OnSelectFalse && !isSelected)))
            Play(isSelected);
    }

    // A checkbox on the same object reports its state here.
    void OnActivate(bool isActive)
    {
        if (enabled && (trigger == Trigger.OnActivate || (trigger == Trigger.OnActivateTrue && isActive) || (trigger == Trigger.OnActivateFalse && !isActive)))
            Play(isActive);
    }

    // Plays the tweens on the target while it is active (Reverse turns the direction round, Toggle flips each tween);
    // they report to onFinished and to eventReceiver's callWhenFinished.
    public void Play(bool forward)
    {
        GameObject go = tweenTarget == null ? gameObject : tweenTarget;
        // An inactive target is skipped; NGUI's UIButtonTween can be set to activate it and then
        // play.
        if (!NGUITools.GetActive(go)) return;

        if (playDirection == Direction.Reverse) forward = !forward;
        // Every tween on the target itself is played; this stub has no tween group filter and no
        // option to include tweens on children, both of which NGUI's UIButtonTween has.
        foreach (UITweener tw in go.GetComponents<UITweener>())
        {
            tw.onFinished = onFinished;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            {
                tw.eventReceiver = eventReceiver;
                tw.callWhenFinished = callWhenFinished;
            }
            if (playDirection == Direction.Toggle) tw.Toggle();
            else tw.Play(forward);
        }
    }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    UIDraggablePanel mDrag;

    // Moves the draggable panel's content toward target, shifting its clipping with it, until it arrives.
    void Update()
    {
        if (mDrag == null) mDrag = NGUITools.Existing<UIDraggablePanel>(gameObject);
        Vector3 before = transform.localPosition;
        // A plain lerp on the scaled Time.deltaTime; NGUI's SpringPanel takes a spring step on
        // real time, so here a time scale of zero stops the panel.
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
        bool arrived = (after - target).magnitude < 0.01f;
        if (arrived) after = target;
        Vector3 offset = after - before;

        if (mDrag != null) mDrag.MoveRelative(offset);
        else transform.localPosition = after;

        if (arrived)
        {
            enabled = false;
            if (onFinished != null) onFinished();
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
