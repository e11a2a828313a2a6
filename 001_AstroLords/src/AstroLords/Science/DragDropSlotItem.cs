/*
 * Lets a science slot be dragged with NGUI's touch messages and dropped on another slot. The first
 * OnDrag asks dragDropController.startDrag for permission, remembers the parent and moves the item
 * under DragDropRoot.root. Later OnDrag calls make it follow the pointer. Releasing the press runs
 * Drop, which reports this item and the slot under the pointer to stopDrag, then puts the item
 * back under its old parent at the position saved in Init. OnDoubleClick forwards to the same
 * controller.
 */
using AstroLords.Domain;
using AstroLords.UI.Science;
using UnityEngine;

namespace AstroLords.Science
{
    [RequireComponent(typeof(BoxCollider))]
    public class DragDropSlotItem : BaseBehaviour
    {
        [SerializeField] private DragDropScienceAreaType _type;
        /// <summary>
        /// Cached transform, set in Init; the drag handlers need Init to have run first.
        /// </summary>
        private Transform _mTrans;
        private bool _mIsDragging;
        /// <summary>
        /// Parent the item had when the drag started; Drop restores it.
        /// </summary>
        private Transform _mParent;
        /// <summary>
        /// Local position captured once in Init. Drop always returns the item here, not to where it
        /// was when the drag began.
        /// </summary>
        private Vector3 _sourcePosition;
        private bool _isDraggable;

        public override void Init()
        {
            _mTrans = transform;
            collider.isTrigger = true;

            _sourcePosition = _mTrans.localPosition;
            base.Init();
        }

        public override void Dealloc()
        {
            base.Dealloc();
        }

        public DragDropController dragDropController { get; set; }

        public ScienceView view { get; set; }

        public float alpha
        {
            set { NGUIUtils.setAlphaRecursively(gameObject, value); }
        }

        public bool isDraggable
        {
            set
            {
                // The guard keeps the depth offset from stacking. Without it, setting true twice
                // would add 20 instead of 10, and false would no longer undo it.
                if (_isDraggable == value)
                {
                    return;
                }

                _isDraggable = value;

                alpha = value ? 0.7f : 1;
                NGUIUtils.offsetDepthRecursively(gameObject, value ? 10 : -10);
            }
        }

        public DragDropScienceAreaType type
        {
            get { return _type; }
        }

        public object data
        {
            // The payload lives on the sibling BaseObserverBehaviour. The typed getters below use
            // `as`, so each returns null when the payload is the other type.
            get { return GetComponent<BaseObserverBehaviour>().Data; }
        }

        public ScienceInfo science
        {
            get { return data as ScienceInfo; }
        }

        public ScienceQueueInfo scienceQueue
        {
            get { return data as ScienceQueueInfo; }
        }

        private void UpdateTable()
        {
            UITable table = NGUITools.FindInParents<UITable>(gameObject);
            if (table != null)
            {
                table.repositionNow = true;
            }
        }

        private void Drop()
        {
            if (null == dragDropController)
            {
                return;
            }

            // If OnDrag never moved the item under the drag root, no drag took place, so the
            // controller is told to stop with no source and no target.
            if (_mTrans.parent != DragDropRoot.root)
            {
                dragDropController.stopDrag(null, null);
                return;
            }

            // The slot under the pointer at release is the drop target. It is null when the hit
            // object has no DragDropSlotItem.
            Collider collider = UICamera.lastHit.collider;
            dragDropController.stopDrag(this, collider != null ? collider.gameObject.GetComponent<DragDropSlotItem>() : null);

            _mTrans.parent = _mParent;
            _mTrans.localPosition = _sourcePosition;
            UpdateTable();

            BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
        }

        private void OnDrag(Vector2 delta)
        {
            if (null == dragDropController)
            {
                return;
            }

            if (!_mIsDragging)
            {
                if (!dragDropController.startDrag(this))
                {
                    return;
                }

                _mIsDragging = true;
                _mParent = _mTrans.parent;

                _mTrans.parent = DragDropRoot.root;

                Vector3 emulatePos = _mTrans.localPosition;
                emulatePos.z = 0;
                _mTrans.localPosition = emulatePos;

                _mTrans.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                Vector3 pos = UICamera.currentCamera.ScreenToWorldPoint(AstroInput.mousePosition);
                pos.z = _mTrans.position.z;
                _mTrans.position = pos;
            }
        }

        private void OnPress(bool isPressed)
        {
            _mIsDragging = false;

            // While pressed the item's own collider is off, so the item itself cannot be the hit
            // that Drop reads as the target. It is switched back on before Drop runs.
            Collider localCollider = collider;
            if (localCollider != null)
            {
                localCollider.enabled = (!isPressed);
            }

            // Only the release drops the item. _mIsDragging is cleared on both press and release,
            // so the next drag starts fresh.
            if (!isPressed)
            {
                Drop();
            }
        }

        private void OnDoubleClick()
        {
            if (null == dragDropController)
            {
                return;
            }
            dragDropController.doubleClick(this);
        }
    }
}
