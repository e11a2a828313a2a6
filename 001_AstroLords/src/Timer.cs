/*
 * Shows a list of objects one at a time in a loop, switching every _delay seconds. Start hides
 * them all. If the first element has a UITweener, Start collects one from each element and sets
 * its duration to the delay. Update hides the previous element, shows the next one and restarts
 * its tween.
 */
using System.Collections.Generic;
using UnityEngine;

public class Timer : MonoBehaviour
{
    [SerializeField] private List<GameObject> _elements;
    [SerializeField] private float _delay = 0.5f;

    private List<UITweener> _elementsTweeners;
    private int _nextElement = 0;
    private float _nextElementTime = 0;

    private void Start()
    {
        if (_elements[0].GetComponent<UITweener>() != null)
        {
            _elementsTweeners = new List<UITweener>();
        }

        foreach (var element in _elements)
        {
            element.SetActive(false);

            if (_elementsTweeners != null)
            {
                var tweener = element.GetComponent<UITweener>();
                tweener.duration = _delay;
                _elementsTweeners.Add(tweener);
            }
        }
    }

    private void Update()
    {
        if (Time.time >= _nextElementTime)
        {
            // The previous index wraps: with 3 elements, showing element 0 hides element 2. The
            // first Update shows element 0 at once because _nextElementTime starts at 0.
            _elements[_nextElement - 1 < 0 ? _elements.Count - 1 : _nextElement - 1].SetActive(false);
            _elements[_nextElement].SetActive(true);

            if (_elementsTweeners != null)
            {
                _elementsTweeners[_nextElement].Reset();
                _elementsTweeners[_nextElement].Play(true);
            }

            _nextElement = (_nextElement + 1) == _elements.Count ? 0 : (_nextElement + 1);
            _nextElementTime = Time.time + _delay;
        }
    }
}
