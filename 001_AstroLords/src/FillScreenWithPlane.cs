/*
 * Each frame, keeps this object just beyond the camera's near clip plane, scaled to cover the view
 * there.
 */
using UnityEngine;

public class FillScreenWithPlane : MonoBehaviour
{
    public Camera cam;
    // Update is called once per frame
    private void Update ()
    {
        var dist = cam.nearClipPlane + 0.01f;
        transform.position = cam.transform.position + (cam.transform.forward * dist);
        // Frustum height at dist: fov 60 and dist 0.31 give 2 × tan(30°) × 0.31 ≈ 0.36.
        var h = (Mathf.Tan(cam.fov * Mathf.Deg2Rad * 0.5f) * dist) * 2;
        transform.localScale = new Vector3(h * cam.aspect, h, 0);
    }
}
