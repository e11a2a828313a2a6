/*
 * Keeps a scrolling list filled on demand. Every _delay seconds Update compares the first and last
 * items with the panel's clip area and asks an IDynamicContentView found on
 * _contentSourceTransform to spawn or remove items at either end. Each check does at most one of
 * these, in order: spawn above, spawn below, remove above, remove below, or reposition. New items
 * are stacked by aligning each TopMarker with its neighbour's BottomMarker, and _items holds them
 * in top-to-bottom order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AstroLords.UI
{
    public class DynamicContentUIPanel : MonoBehaviour
    {
        [SerializeField]
        private UIPanel _panel;
        [SerializeField]
        private UIDraggablePanel _draggablePanel;
        [SerializeField]
        private Transform _contentSourceTransform;

        private IDynamicContentView _contentSource;
        private List<DynamicContentItem> _items;
        private float _remainingTimeToUpdate;

        [SerializeField]
        private int _spawnedItemsCount = 5;
        [SerializeField]
        private int _removedItemsCount = 3;
        [SerializeField]
        private float _delay = 1f;

        /// <summary>
        /// Uses the first MonoBehaviour on _contentSourceTransform that implements
        /// IDynamicContentView; if none does, Update draws its debug lines and stops before
        /// spawning.
        /// </summary>
        private void Awake()
        {
            _items = new List<DynamicContentItem>();
            if (_contentSourceTransform != null)
            {
                MonoBehaviour[] components = _contentSourceTransform.GetComponents<MonoBehaviour>();
                foreach (var component in components)
                {
                    _contentSource = component as IDynamicContentView;
                    if (_contentSource != null)
                        break;
                }
            }
        }

        void OnEnable()
        {
            Reset();
        }

        /// <summary>
        /// Replaces the list without destroying any item objects, so the next check sees an empty
        /// list and spawns downward again.
        /// </summary>
        public void Reset()
        {
            _items = new List<DynamicContentItem>();
        }

        void Update()
        {
            // The timer starts at zero, so the first Update runs the check immediately.
            _remainingTimeToUpdate -= Time.deltaTime;
            if (_remainingTimeToUpdate > 0)
                return;
            _remainingTimeToUpdate = _delay;

            foreach (var item in _items)
            {
                if (item == null || item.gameObject == null || item.TopMarker == null)
                    continue;

                // Editor debug lines: red when an item lies below the clip area, blue when above,
                // green otherwise.
                Debug.DrawLine(item.TopMarker.position + Vector3.right * 1f,
                               item.BottomMarker.position + Vector3.right * 1.5f,
                               LowerThanVisible(item) ? Color.red : UpperThanVisible(item) ? Color.blue : Color.green);
            }

            if (_contentSource == null)
                return;

            // Spawns above once the top item is no longer wholly above the clip area.
            if (_items.Count > 0 && !UpperThanVisible(_items[0]) && _contentSource.CanSpawnUp)
            {
                var lastItem = _items[_items.Count - 1];
                SpawnItemsUp(_spawnedItemsCount);
                RepositionFromBottom();
            }
            else if (_items.Count == 0 || !LowerThanVisible(_items[_items.Count - 1]) && _contentSource.CanSpawnDown)
            {
                var firstItem = _items.Count > 0 ? _items[0] : null;
                if (firstItem == null)
                {
                    // On the first batch the draggable panel is reset both before and after
                    // spawning, so the new items start at its initial scroll position.
                    _draggablePanel.ResetPosition();
                    SpawnItemsDown(_spawnedItemsCount);
                    _draggablePanel.ResetPosition();
                    RepositionFromTop();
                }
                else
                {
                    SpawnItemsDown(_spawnedItemsCount);
                    RepositionFromTop();
                }
            }
            else if (_items.Count > _spawnedItemsCount && UpperThanVisible(_items[_spawnedItemsCount - 1]) && _contentSource.CanRemoveUp)
            {
                RemoveItemsUp(_removedItemsCount);
            }
            else if (_items.Count > _spawnedItemsCount && LowerThanVisible(_items[_items.Count - _spawnedItemsCount]) && _contentSource.CanRemoveDown)
            {
                RemoveItemsDown(_removedItemsCount);
            }
            else
            {
                bool shouldBeRepositioned = false;
                foreach (var item in _items)
                {
                    if (item.ShouldBeRepositioned)
                    {
                        shouldBeRepositioned = true;
                        break;
                    }
                }
                if (shouldBeRepositioned)
                {
                    RepositionFromTop();
                    foreach (var item in _items)
                        item.OnReposition();
                }
            }
        }

        /// <summary>
        /// Keeps the first item fixed and moves each following item vertically, in this transform's
        /// local space, so its top meets the previous item's bottom.
        /// </summary>
        private void RepositionFromTop()
        {
            for (int i = 1; i < _items.Count; i++)
            {
                var prev = _items[i - 1];
                var cur = _items[i];
                float bottomLocal = transform.InverseTransformPoint(prev.BottomMarker.position).y;
                float topLocal = transform.InverseTransformPoint(cur.TopMarker.position).y;
                cur.transform.localPosition += new Vector3(0f, bottomLocal - topLocal, 0f);
            }
        }

        /// <summary>
        /// Keeps the last item fixed and works upward, so items already laid out stay in place and
        /// new ones stack above them.
        /// </summary>
        private void RepositionFromBottom()
        {
            for (int i = _items.Count - 2; i >= 0; i--)
            {
                var next = _items[i + 1];
                var cur = _items[i];
                float topLocal = transform.InverseTransformPoint(next.TopMarker.position).y;
                float bottomLocal = transform.InverseTransformPoint(cur.BottomMarker.position).y;
                cur.transform.localPosition += new Vector3(0f, topLocal - bottomLocal, 0f);
            }
        }

        /// <summary>
        /// clipRange holds the centre in x,y and the size in z,w, so y + w/2 is the clip area's top
        /// edge; an item counts as above only when its bottom marker is past it.
        /// </summary>
        private bool UpperThanVisible(DynamicContentItem item)
        {
            float panelBorder = _panel.clipRange.y + _panel.clipRange.w * 0.5f;
            float itemPosition = _panel.transform.InverseTransformPoint(item.BottomMarker.position).y;
            return itemPosition > panelBorder;
        }

        private bool LowerThanVisible(DynamicContentItem item)
        {
            // Bottom edge of the clip area; an item counts as below only when its top marker is
            // under it.
            float panelBorder = _panel.clipRange.y - _panel.clipRange.w * 0.5f;
            float itemPosition = _panel.transform.InverseTransformPoint(item.TopMarker.position).y;
            return panelBorder > itemPosition;
        }

        private void SpawnItemsDown(int itemsCount)
        {
            var items = _contentSource.SpawnItemsDown(itemsCount, this);
            if (items != null)
                _items.AddRange(items);
            LogItems();
        }

        /// <summary>
        /// Inserting each returned item at index 0 reverses their order, so the source must return
        /// them starting with the item nearest the existing top for _items to stay top-to-bottom.
        /// </summary>
        private void SpawnItemsUp(int itemsCount)
        {
            var items = _contentSource.SpawnItemsUp(itemsCount, this);
            if (items != null)
                foreach (var item in items)
                    _items.Insert(0, item);
            LogItems();
        }

        private void RemoveItemsDown(int itemsCount)
        {
            // The source reports how many items it removed, and that many are cut from the end of
            // _items.
            var count = _contentSource.RemoveItemsDown(itemsCount);
            _items.RemoveRange(_items.Count - count, count);
            LogItems();
        }

        private void RemoveItemsUp(int itemsCount)
        {
            var count = _contentSource.RemoveItemsUp(itemsCount);
            _items.RemoveRange(0, count);
            LogItems();
        }

        private void LogItems()
        {
        }
    }
}
