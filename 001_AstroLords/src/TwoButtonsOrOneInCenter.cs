/*
 * A row of two buttons: both shown at their places, or the one shown alone moved to the middle
 * between them.
 */
using UnityEngine;

public class TwoButtonsOrOneInCenter : MonoBehaviour
{
    [SerializeField] private GameObject _first;
    [SerializeField] private GameObject _second;

    private bool _placesKept;
    private Vector3 _firstPlace;
    private Vector3 _secondPlace;

    public void SetVisible(bool first, bool second)
    {
        if (_first == null || _second == null)
        {
            return;
        }
        if (!_placesKept)
        {
            _firstPlace = _first.transform.localPosition;
            _secondPlace = _second.transform.localPosition;
            _placesKept = true;
        }
        Vector3 middle = (_firstPlace + _secondPlace) * 0.5f;
        _first.SetActive(first);
        _second.SetActive(second);
        _first.transform.localPosition = first && !second ? middle : _firstPlace;
        _second.transform.localPosition = second && !first ? middle : _secondPlace;
    }
}
