/*
 * Each tick of _trigger multiplies once the local scale of every UIWidget on this object or below
 * it, inactive ones included, by _deltaScale; this works in edit mode.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ScaleUIWidjets : MonoBehaviour
{
    [SerializeField]
    private float _deltaScale;
    [SerializeField]
    private bool _trigger;

    void Update()
    {
        if (_trigger)
        {
            _trigger = false;
            var widjets = GetComponentsInChildren<UIWidget>(true);
            foreach(var w in widjets)
            {
                w.transform.localScale *= _deltaScale;
            }
        }
    }
}
