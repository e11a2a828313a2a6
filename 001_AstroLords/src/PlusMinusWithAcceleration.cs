/*
 * Plus and minus buttons that change a value by one per tap, and repeatedly at a rising rate while
 * held. The MonoBehaviour wires the NGUI press and release messages of both buttons to itself in
 * Subscribe, forwards those events and its per-frame Update to PlusMinusWithAcceleration, and
 * clears both pressed flags when application focus changes. The controller records when a press
 * started. Each Update counts how many repeat thresholds the held time has passed and reports the
 * new ones as one delta to the increase or decrease callback. A release with no repeat fires
 * exactly one step.
 */
using UnityEngine;
using System;

public class PlusMinusBehaviourWithAcceleration : MonoBehaviour
{	
    private PlusMinusWithAcceleration _accelerationController;
	[SerializeField] private GameObject _plusButton;
	[SerializeField] private GameObject _minusButton;
	
	[SerializeField] float _plusMinusPressingStartDelay = 0.2f;
	[SerializeField] float _plusMinusPressingDelayDecrease = 0.03f;

	public void Subscribe(Action<int> increaseCount, Action<int> decreaseCount)
	{
        // Both callbacks are required. Otherwise nothing is wired, and if no earlier Subscribe
        // succeeded, the handlers stay no-ops because the controller is null.
        if (increaseCount == null || decreaseCount == null) return;

        _accelerationController = new PlusMinusWithAcceleration(_plusMinusPressingStartDelay, _plusMinusPressingDelayDecrease, increaseCount, decreaseCount);
        UIButtonMessage msg;

		// All existing UIButtonMessage components on both buttons are removed first, so calling
		// Subscribe again does not add duplicate messages.
		var messages = _plusButton.GetComponents<UIButtonMessage>();
		foreach(var mess in messages) Destroy(mess);
		messages = _minusButton.GetComponents<UIButtonMessage>();
		foreach(var mess in messages) Destroy(mess);

        msg = _plusButton.AddComponent<UIButtonMessage>();
        msg.target = gameObject;
        msg.functionName = "OnPlusPressed";
        // Press and release each need their own message component, because each component carries
        // a single trigger.
        msg.trigger = UIButtonMessage.Trigger.OnPress;

        msg = _plusButton.AddComponent<UIButtonMessage>();
        msg.target = gameObject;
        msg.functionName = "OnPlusReleased";
        msg.trigger = UIButtonMessage.Trigger.OnRelease;

        msg = _minusButton.AddComponent<UIButtonMessage>();
        msg.target = gameObject;
        msg.functionName = "OnMinusPressed";
        msg.trigger = UIButtonMessage.Trigger.OnPress;

		msg = _minusButton.AddComponent<UIButtonMessage>();
        msg.target = gameObject;
        msg.functionName = "OnMinusReleased";
        msg.trigger = UIButtonMessage.Trigger.OnRelease;
	}

    public void OnMinusPressed()
	{
        if (_accelerationController != null)
        {
            _accelerationController.OnMinusPressed();
        }
	}
	
	public void OnMinusReleased()
	{
        if (_accelerationController != null)
        {
            _accelerationController.OnMinusReleased();
        }
	}
	   
	public void OnPlusPressed()
	{
        if (_accelerationController != null)
        {
            _accelerationController.OnPlusPressed();
        }
	}
	
	public void OnPlusReleased()
	{
        if (_accelerationController != null)
        {
            _accelerationController.OnPlusReleased();
        }
	}

    public void Update()
    {
        if (_accelerationController != null)
        {
            _accelerationController.Update();
        }
    }

	void OnApplicationFocus(bool focusStatus)
	{
        if (_accelerationController != null)
        {
            // Focus changes in either direction clear the pressed flags, so a release missed while
            // unfocused does not leave repeating running. No single step is fired for it.
            _accelerationController.ReleaseButtons();
        }
	}
}

public class PlusMinusWithAcceleration
{
    /// <summary>
    /// Number of repeat thresholds already passed during the current hold.
    /// </summary>
    private int longPressProcessingsCount;
    private float pressingStartTime;
    /// <summary>
    /// Set once a repeat has fired in this hold, which suppresses the single step on release.
    /// </summary>
    private bool longPress;
    private bool plusButtonIsPressed;
    private bool minusButtonIsPressed;

    private int _prevDelta;

	Action<int> _increaseCount;
	Action<int> _decreaseCount;

    float _plusMinusPressingStartDelay =0.5f;
    float _plusMinusPressingDelayDecrease = 0.03f;

    public PlusMinusWithAcceleration(float plusMinusPressingStartDelay, float plusMinusPressingDelayDecrease, Action<int> increaseCount, Action<int> decreaseCount) 
    {
		
		_decreaseCount=null;
		_increaseCount=null;
		_increaseCount = increaseCount;
		_decreaseCount = decreaseCount;



        _plusMinusPressingStartDelay = plusMinusPressingStartDelay;
        _plusMinusPressingDelayDecrease = plusMinusPressingDelayDecrease;

    }

    public void OnMinusPressed()
    {

        // Repeated press events while already held do not restart the timing.
        if (!minusButtonIsPressed)
        {
            pressingStartTime = Time.time;
            longPress = false;
        }

        minusButtonIsPressed = true;
    }

    public void OnMinusReleased()
    {
        minusButtonIsPressed = false;
        // A short tap gives exactly one step on release, and a hold that already repeated gives
        // none.
        if (!longPress)
        {
		    _decreaseCount(1);
        }
    }

    public void OnPlusPressed()
    {
        if (!plusButtonIsPressed)
        {
            pressingStartTime = Time.time;
            longPress = false;
        }

        plusButtonIsPressed = true;
    }

    public void OnPlusReleased()
    {
        plusButtonIsPressed = false;
        if (!longPress)
        {
		    _increaseCount(1);
        }
    }

    public void ReleaseButtons()
    {
        plusButtonIsPressed = false;
        minusButtonIsPressed = false;
    }

    public void Update()
    {
        // Nothing held, so the count resets and the next hold starts again from the first, longest
        // interval.
        if (!plusButtonIsPressed && !minusButtonIsPressed)
        {
            longPressProcessingsCount = 0;
            return;
        }

        var pressingTime = (Time.time - pressingStartTime);
        var currentUpdateCount = longPressProcessingsCount;

        // The first loop skips ahead in strides of the previous frame's delta while those
        // thresholds have passed, and the second loop then advances one threshold at a time. This
        // cuts calls to CalcPressDuration when many steps pass per frame.
        for (; _prevDelta > 0 && pressingTime > CalcPressDuration(currentUpdateCount + _prevDelta - 1); currentUpdateCount += _prevDelta)
        {

        }
        
        for (; pressingTime > CalcPressDuration(currentUpdateCount); currentUpdateCount++)
        {
        }

        var delta = currentUpdateCount - longPressProcessingsCount;

        if (delta > 0)
        {
            if (longPressProcessingsCount == 0)
            {
                // On the first repeat, the start time moves to now, so later thresholds are
                // measured from the first repeat rather than from the initial press.
                pressingStartTime = Time.time;
            }

            longPress = true;
            // If both buttons are held, plus wins.
            if (plusButtonIsPressed)
            {
                 _increaseCount(delta);
            }
            else
            {
                _decreaseCount(delta);
            }
        }

        longPressProcessingsCount = currentUpdateCount;
        _prevDelta = delta;
    }

    private float CalcPressDuration(int processingsCount)
    {
        float currPressDuration = 0.0f;
        for (int i = 0; i <= processingsCount; i++)
        {
            // Threshold n is the sum of startDelay / (1 + decrease * i) for i from 0 to n. With
            // 0.2 and 0.03, this gives 0.2, about 0.394 and about 0.583 s, so the first repeat
            // comes after 0.2 s and the gaps shrink slowly.
            currPressDuration += _plusMinusPressingStartDelay / (1 + _plusMinusPressingDelayDecrease * i);
        }
        return currPressDuration;
    }
}
