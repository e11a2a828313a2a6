/*
 * Stretches and rotates a line sprite from start to end. Example: with _defaultSize 100, (0,0) to
 * (0,200) gives an x scale of 2 and a 90 degree angle.
 */
using UnityEngine;

public class ScienceLinkView : MonoBehaviour
{
    [SerializeField] private float _defaultSize = 100f;


    public void Show(Vector3 start, Vector3 end)
    {
        transform.localPosition = start;
        Vector3 direction = end - start;
        float distance = direction.magnitude;

        transform.localScale = new Vector3(distance / _defaultSize, 1f, 1f);

        transform.eulerAngles = new Vector3(0f, 0f, Mathf.Rad2Deg * Mathf.Atan2(direction.y, direction.x));
    }
}
