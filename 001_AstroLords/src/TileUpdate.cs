/*
 * Scrolls a dot pattern on a material each fixed step, setting its tiling to the object's X/Y
 * scale ratio and advancing an offset by that ratio.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

public class TileUpdate : MonoBehaviour 
{
	public float speed;
	public Texture DotMask; 
	public Texture Back;
	
	private float _scaleX;
	private float _scaleY;
	private float _Scale;
	private float _Time;
	private float _DotPos;
	
	private UITexture _MyTexture;
	private Material _MyMaterial;
	
	private Material _MyMat;
	private Camera mCam;

    private void Start()
    {
        _MyTexture = GetComponent<UITexture>();
		if(_MyTexture)
		{
			_MyMat = _MyTexture.material;
		}
		else
		{
			// Without a UITexture the renderer's material is used, which Unity returns as a
			// per-object instance.
			_MyMat = transform.renderer.material;
			mCam = Camera.main;
		}
    }
	
	private void FixedUpdate ()
	{
		if(mCam)
		{
		
		}
		
		_scaleX = transform.localScale.x;
		_scaleY = transform.localScale.y;
		_Scale = 	_scaleX /_scaleY;
		speed = _Scale;
		_Time = Time.fixedDeltaTime * speed;
		
		_DotPos += _Time;
		_MyMat.SetFloat("_NoiseTileX", _Scale);
		_MyMat.SetFloat("_DotTileX", _Scale);
		_MyMat.SetFloat("_Offset", _DotPos);
		_MyMat.SetFloat("_DotTile", _Scale);
		// Wraps the offset: at scale 4×2 the ratio is 2, so the offset climbs to 2 and restarts at
		// -2.
		if (_DotPos > _Scale)
		{
			_DotPos = _Scale * -1;
		}
	}
}
