/*
 * Rotates a cubemap by writing Time.time times the per-axis speed, as an Euler rotation matrix,
 * into the renderer's shared material. Every object using that material therefore turns with it.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class CubemapRotator : MonoBehaviour
{
    [SerializeField] private Vector3 _rotationSpeed = Vector3.one * 50;

    private Material _cachedSharedMaterial;

    private void Start()
    {
        _cachedSharedMaterial = renderer.sharedMaterial;
    }

    private void Update()
    {
        Quaternion rotationQuat = Quaternion.Euler(Time.time * _rotationSpeed);
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, rotationQuat, Vector3.one);
        _cachedSharedMaterial.SetMatrix("_cubemapRotation", rotationMatrix);
    }
}
