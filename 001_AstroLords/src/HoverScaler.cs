/*
 * Enlarges the object on hover and restores its scale captured in Start on hover-out or press.
 */
using UnityEngine;
public class HoverScaler : MonoBehaviour
{

    Vector3 startScale;
    public float scaleTo = 1.3f;
    // Use this for initialization
    void Start()
    {
        this.startScale = transform.localScale;
    }

    void OnHover(bool isOver)
    {
        // The current scale is multiplied, not the start scale; a single hover at 1 gives 1.3.
        if (isOver)
            transform.localScale *= scaleTo;
        else
            transform.localScale = this.startScale;
    }

    void OnPress(bool isDown)
    {
        transform.localScale = this.startScale;
    }
}
