using UnityEngine;

namespace AstroLords.Tutorial
{
    /// <summary>
    /// A control the tutorial can point at and wait for: known to TutorialControlsModel by its id
    /// and name while it is enabled, telling the model when it is clicked.
    /// </summary>
    public class TutorialControl : MonoBehaviour
    {
        public int Id;
        public string Name = string.Empty;
        public float CenterShiftX;
        public float CenterShiftY;
        public bool IsRound;
        public bool CanMove;

        [HideInInspector]
        public float OverridenSizeX;
        [HideInInspector]
        public float OverridenSizeY;

        public static void SetTutorialControlName(string name, Transform transform)
        {
            if (transform == null)
            {
                return;
            }
            TutorialControl control = transform.GetComponent<TutorialControl>();
            if (control != null)
            {
                control.Name = name;
            }
        }

        public bool IsClickable
        {
            get { return this != null && gameObject.activeInHierarchy; }
        }

        /// <summary>
        /// The size to highlight: the one a step set, or else the control's widgets' bounds.
        /// </summary>
        public Vector2 GetSize()
        {
            if (OverridenSizeX > 0f && OverridenSizeY > 0f)
            {
                return new Vector2(OverridenSizeX, OverridenSizeY);
            }
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
            return new Vector2(bounds.size.x, bounds.size.y);
        }

        public void AddToModel()
        {
            TutorialControlsModel.Instance.Register(this);
        }

        public void RemoveFromModel()
        {
            TutorialControlsModel.Instance.Unregister(this);
        }

        protected virtual void OnEnable()
        {
            AddToModel();
        }

        protected virtual void OnDisable()
        {
            RemoveFromModel();
        }

        protected virtual void OnClick()
        {
            TutorialControlsModel.Instance.OnButtonPressed(this);
        }
    }
}
