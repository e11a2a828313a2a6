using UnityEngine;

namespace AstroLords.UI
{
    /// <summary>
    /// An item of a DynamicContentUIPanel list, spanning from its top marker to its bottom marker.
    /// It asks for a new layout when that span has changed since the last one.
    /// </summary>
    public class DynamicContentItem : MonoBehaviour
    {
        public Transform TopMarker;
        public Transform BottomMarker;

        private float _laidOutHeight;

        public void Init(DynamicContentUIPanel parent)
        {
            _laidOutHeight = Height;
        }

        public bool ShouldBeRepositioned
        {
            get { return Mathf.Abs(Height - _laidOutHeight) > 0.01f; }
        }

        public void OnReposition()
        {
            _laidOutHeight = Height;
        }

        private float Height
        {
            get
            {
                if (TopMarker == null || BottomMarker == null)
                {
                    return 0f;
                }
                return TopMarker.position.y - BottomMarker.position.y;
            }
        }
    }
}
