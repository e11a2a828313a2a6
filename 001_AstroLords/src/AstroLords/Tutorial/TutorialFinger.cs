/*
 * Animates a drag hint. Show stores a start-position callback and a drag vector, and each frame
 * Place puts the finger at that start plus a share of the vector that grows from 0 toward 1 and
 * wraps every _dragDuration seconds. The callback is read again each frame, so the finger follows
 * a moving source; Hide clears it so Place stops.
 */
using System;
using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// A finger that shows a drag: it moves from the source's position along the drag vector, over
    /// and over, until hidden.
    /// </summary>
    public class TutorialFinger : MonoBehaviour
    {
        [SerializeField]
        private float _dragDuration = 1.5f;

        private Func<Vector2> _getStartPosition;
        private Vector2 _dragVector;
        private float _startTime;

        public bool IsHidden { get; private set; }

        private void Awake()
        {
            IsHidden = !gameObject.activeSelf;
        }

        public void Show(Func<Vector2> getStartPosition, Vector2 dragVector)
        {
            _getStartPosition = getStartPosition;
            _dragVector = dragVector;
            _startTime = Time.time;
            IsHidden = false;
            gameObject.SetActive(true);
            Place();
        }

        public void Hide()
        {
            IsHidden = true;
            _getStartPosition = null;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            if (!IsHidden)
            {
                Place();
            }
        }

        private void Place()
        {
            if (_getStartPosition == null)
            {
                return;
            }
            // Looping progress: with a 1.5 s duration, 2.1 s after Show gives (2.1 % 1.5) / 1.5 =
            // 0.4. A zero or negative duration keeps the finger at the drag's end.
            float progress = _dragDuration > 0f ? ((Time.time - _startTime) % _dragDuration) / _dragDuration : 1f;
            Vector2 position = _getStartPosition() + _dragVector * progress;
            transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
        }
    }
}
