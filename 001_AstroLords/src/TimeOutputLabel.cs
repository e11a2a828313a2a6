/*
 * Writes a duration into the UILabel on the same object, in day, hour, minute and second form.
 */
using UnityEngine;

public class TimeOutputLabel : MonoBehaviour
{
    UILabel label;

    double _duration;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        label = GetComponent<UILabel>();
    }

    public double Duration
    {
        get
        {
            return _duration;
        }
        set
        {
            _duration = value;
            if (label == null) Init();
            if (label == null) return;
            // The cast drops fractions: 59.9 shows as 59.
            label.text = ((long)_duration).ToDayHourMinutesSecondsString(3);
        }
    }
}
