/*
 * A deployed barrier: a wall of the given size across the direction its shell flew. Its two
 * ends and facing make it a death ray blocker.
 */
using UnityEngine;

namespace Battle.Weapons
{
    public class BarrierView : ConstructionView, IDeathRayBlocker
    {
        // The wall length the unscaled view shows.
        [SerializeField]
        private float _defaultSize = 1f;

        private Vector2 _pt1;
        private Vector2 _pt2;
        private Vector2 _forward = Vector2.right;

        public Vector2 Pt1
        {
            get { return _pt1; }
        }

        public Vector2 Pt2
        {
            get { return _pt2; }
        }

        public Vector2 Forward
        {
            get { return _forward; }
        }

        public static BarrierView Create(int id, Vector2 pos, Vector3 forward, int size)
        {
            BarrierView view = BattleResourceContainer.Instance.GetConstructionBarrierGameObject();
            view.InitBarrier(id, pos, forward, size);
            BattleInstance.Instance.constructionManager.AddConstruction(view);
            return view;
        }

        private void InitBarrier(int id, Vector2 pos, Vector3 forward, int size)
        {
            _forward = ((Vector2)forward).sqrMagnitude > 0.000001f ? ((Vector2)forward).normalized : Vector2.right;
            Vector2 along = new Vector2(-_forward.y, _forward.x) * (size * 0.5f);
            _pt1 = pos - along;
            _pt2 = pos + along;

            Init(id, pos, new Vector3(_forward.x, _forward.y, 0f));
            transform.localScale = Vector3.one * (size / Mathf.Max(_defaultSize, 0.0001f));
        }
    }
}
