/*
 * Keeps a line material's horizontal tiling in step with the object's X scale, in edit mode as
 * well, working on a private copy of the material.
 */
using UnityEngine;

[RequireComponent(typeof(UITexture))]
[ExecuteInEditMode]
public class  UpdateMissionLinesMaterial : MonoBehaviour 
{
    public float Speed;

    private float _scaleX;
    private float _scaleY;
    private float _TileX;

    private UITexture _MyTexture;
    private Material _MyMaterial;

    private void Start()
    {
        // Y scale is read only once here, so later Y changes do not affect the tiling.
        _scaleY = gameObject.transform.localScale.y;
        _MyTexture = GetComponent<UITexture>();
        _MyMaterial = _MyTexture.material;
        _MyTexture.material = new Material(_MyMaterial); // avoid change asset file
		_MyTexture.material.SetFloat("_Speed", Speed);
        _MyMaterial = _MyTexture.material;
    }

    private void Update()
    {
        _scaleX = gameObject.transform.localScale.x;

        // Tiling never drops below 1: X 300 with Y 100 gives 3, while X 50 gives 1.
        if (_scaleX / _scaleY < 1)
        {
            _TileX = 1;
        }
        else
        {
            _TileX = _scaleX / _scaleY;
        }
        _MyMaterial.SetFloat("_Tile", _TileX);
    }

}
