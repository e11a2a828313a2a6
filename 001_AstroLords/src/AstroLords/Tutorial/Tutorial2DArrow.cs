/*
 * Places an arrow and a round or rectangular highlight on a target, either a tutorial control or a
 * 3D scene object, and keeps them there while the target moves. Show and Show3D store the target
 * and the layout, then Open activates the object and places it once; Update re-places it each
 * frame when following and hides itself once the target is gone. Hide and Open keep IsHidden in
 * step with the object's active state.
 */
using System;
using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// The arrow and highlight that point at a tutorial control (or at an object of the 3D scene),
    /// placed on the given side of it and following it while it moves.
    /// </summary>
    public class Tutorial2DArrow : MonoBehaviour
    {
        /// <summary>
        /// Values 0 to 3 in this order are relied on by the editor toolbar, and the member names
        /// are what the serializer stores, so renaming a member breaks saved scripts.
        /// </summary>
        public enum ArrowDirection
        {
            Top,
            Bottom,
            Left,
            Right
        }

        [SerializeField]
        private Transform _arrow;
        [SerializeField]
        private Transform _highlight;
        [SerializeField]
        private GameObject _roundHighlight;
        [SerializeField]
        private GameObject _rectHighlight;

        private Transform _target;
        private ArrowDirection _direction;
        private float _offset;
        private Vector2 _shift;
        private Func<Vector2> _getSize;
        private bool _follow;

        public bool IsHidden { get; private set; }

        private void Awake()
        {
            // Starts out hidden when the object is inactive in the scene, so Update does nothing
            // until Show or Show3D is called.
            IsHidden = !gameObject.activeSelf;
        }

        public void Show(TutorialControl control, HighlightSettings settings, float offset, Func<Vector2> getSize, Vector2 shift, bool isRound, bool canMove)
        {
            _target = control.transform;
            _direction = settings.ArrowDirection;
            _offset = offset;
            _getSize = getSize;
            _shift = shift;
            _follow = canMove;
            // Exactly one of the two highlight shapes is shown, chosen by isRound.
            if (_roundHighlight != null)
            {
                _roundHighlight.SetActive(isRound);
            }
            if (_rectHighlight != null)
            {
                _rectHighlight.SetActive(!isRound);
            }
            Open();
        }

        /// <summary>
        /// Points at an object of the 3D scene from the given side, following it.
        /// </summary>
        public void Show3D(Transform target, ArrowDirection direction)
        {
            _target = target;
            _direction = direction;
            // With no offset and no shift the arrow sits on the target's own position, and with no
            // size function the highlight's scale is left as it was.
            _offset = 0f;
            _getSize = null;
            _shift = Vector2.zero;
            // A 3D target always moves relative to the screen, so it is followed every frame.
            _follow = true;
            if (_roundHighlight != null)
            {
                _roundHighlight.SetActive(false);
            }
            if (_rectHighlight != null)
            {
                _rectHighlight.SetActive(false);
            }
            Open();
        }

        public void Hide()
        {
            // The target is cleared so a later Update can't place the object at the old target.
            IsHidden = true;
            _target = null;
            gameObject.SetActive(false);
        }

        private void Open()
        {
            IsHidden = false;
            gameObject.SetActive(true);
            Place();
        }

        private void Update()
        {
            if (IsHidden)
            {
                return;
            }
            // A target destroyed while shown compares equal to null in Unity, so the pointer hides
            // itself instead of throwing in Place.
            if (_target == null)
            {
                Hide();
                return;
            }
            // Controls that can't move are placed only once, in Open.
            if (_follow)
            {
                Place();
            }
        }

        private void Place()
        {
            // The whole object moves to the target, so the highlight and arrow positions below are
            // relative to it.
            transform.position = _target.position;
            Vector3 center = new Vector3(_shift.x, _shift.y, 0f);
            if (_highlight != null)
            {
                _highlight.localPosition = center;
                // The highlight's scale is read again on each placement, so a control whose size
                // changes is followed too.
                if (_getSize != null)
                {
                    Vector2 size = _getSize();
                    _highlight.localScale = new Vector3(size.x, size.y, 1f);
                }
            }
            if (_arrow != null)
            {
                // The arrow stands offset units from the highlight's centre on the chosen side;
                // for Left with offset 50 and shift (10, 0) it sits at (-40, 0, 0), turned 90
                // degrees.
                _arrow.localPosition = center + DirectionVector(_direction) * _offset;
                _arrow.localRotation = Quaternion.Euler(0f, 0f, DirectionAngle(_direction));
            }
        }

        /// <summary>
        /// Top and any unlisted value give up; the other sides give the matching unit vector.
        /// </summary>
        private static Vector3 DirectionVector(ArrowDirection direction)
        {
            switch (direction)
            {
                case ArrowDirection.Bottom:
                    return -Vector3.up;
                case ArrowDirection.Left:
                    return -Vector3.right;
                case ArrowDirection.Right:
                    return Vector3.right;
                default:
                    return Vector3.up;
            }
        }

        /// <summary>
        /// The arrow's turn so that, placed on that side, it points back at the target.
        /// </summary>
        private static float DirectionAngle(ArrowDirection direction)
        {
            // Top is the unturned arrow; Bottom turns it round, and Left and Right turn it a
            // quarter each way.
            switch (direction)
            {
                case ArrowDirection.Bottom:
                    return 180f;
                case ArrowDirection.Left:
                    return 90f;
                case ArrowDirection.Right:
                    return -90f;
                default:
                    return 0f;
            }
        }
    }
}
