/*
 * Plays every listed tweener, activating each one first, when a single drag event moves more than
 * minSwipeLenght horizontally; the direction follows the drag's sign.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISwipeTween : MonoBehaviour 
{
	[SerializeField]
    private List<UITweener> tweeners;
    private bool forward;
    [SerializeField]
    private float minSwipeLenght = 20;

    private void Start() 
    {
    }

    private void OnDrag(Vector2 delta)
    {
        // A zero horizontal delta leaves the previous direction unchanged.
        if (delta.x > 0)
            forward = true;
        if (delta.x < 0)
            forward = false;
        if (Mathf.Abs(delta.x) > minSwipeLenght)
        {
            foreach (UITweener tweener in tweeners)
            {
                tweener.gameObject.SetActive(true);
                tweener.Play(forward);
            }
        }
    }
}
