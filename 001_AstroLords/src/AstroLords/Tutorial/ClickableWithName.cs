/*
 * Passes a name given at runtime to a TutorialButtonControl on the same object, if one is
 * attached.
 */
using UnityEngine;

namespace AstroLords.Tutorial
{
    public class ClickableWithName : MonoBehaviour
    {
        public void Init(string name)
        {
            var controlComponent = GetComponent<TutorialButtonControl>();
            if (controlComponent!=null)
                controlComponent.Name = name;
        }

        private void OnClick()
        {
        }
    }
}
