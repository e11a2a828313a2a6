/*
 * A float that eases from its current value toward a target value, and Update must be called once
 * per frame. Each step is proportional to the remaining distance but never smaller than a floor,
 * so the value slows near the target yet still lands on it exactly.
 */
using UnityEngine;

public class IndissolubleNumber {
    private float _changeSpeed;
    private float _currValue;
    private float _targetValue;

    private float _minDifference;

    public IndissolubleNumber(float changeSpeed, float initialValue)    {
        _changeSpeed = changeSpeed;
        _targetValue = initialValue;
        _currValue = initialValue;
        // The default floor on the distance used for the step size is 20 units.
        _minDifference=20;
    }
    
    public IndissolubleNumber(float changeSpeed, float initialValue, float minSpeed)    {
        _changeSpeed = changeSpeed;
        _targetValue = initialValue;
        _currValue = initialValue;
        // Dividing by the speed makes minSpeed the minimum change per second. For example, speed 2
        // and minSpeed 10 give a floor of 5, and 2 * 5 = 10 units per second.
        _minDifference=minSpeed/_changeSpeed;
    }

    public void SetTargetValue(float val, bool instant=false)    {
        _targetValue = val;
		
		// With instant set, the value jumps to the target, and IsChanging becomes false at once.
		if(instant)  _currValue = _targetValue;
    }

    public int IntValue
    {
        get {
            return Mathf.RoundToInt(_currValue);
        }
    }

    public int IntTargetValue
    {
        get
        {
            return Mathf.RoundToInt(_targetValue);
        }
    }

    public float FloatValue {
        get {
            return _currValue;
        }
    }

    public bool IsChanging {
        get {
            // Update assigns the target exactly when it snaps, so this becomes false once the
            // value arrives.
            return Mathf.Abs(_currValue - _targetValue) > float.Epsilon;
        }
    }

    public void Update() {
        // Step = dt * speed * max(floor, distance). With speed 2, dt 0.1 and a distance of 100,
        // the step is 20. With a distance of 3 and floor 20, the step is 4, which is more than 3,
        // so the value snaps to the target.
        float addRemoveValue = Time.deltaTime * _changeSpeed * Mathf.Max(_minDifference, Mathf.Abs(_targetValue-_currValue));
        if (Mathf.Abs(_targetValue - _currValue) < addRemoveValue) {
            _currValue = _targetValue;
        } else {
            _currValue += addRemoveValue * Mathf.Sign(_targetValue - _currValue);
        }
    }
}
