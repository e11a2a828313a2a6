/*
 * Shrinks this object uniformly when the screen is smaller than 1200x800, and rescales only when
 * the screen size changes.
 */
using UnityEngine;

public class ResolutionControler : MonoBehaviour 
{
	float _scaleXPercent , _scaleYPercent , _scalePercent;

	private int _prevScreenWidth;
	private int _prevScreenHeight;
	
	void Start () 
	{
	}
	
	void Update () 
	{	
		// The previous size starts at 0x0, so the first Update always computes the scale.
		if( _prevScreenWidth == Screen.width && _prevScreenHeight == Screen.height)
			return;
		
		_scaleXPercent = (Screen.width / 1200f) * 100;
		_scaleYPercent = (Screen.height / 800f) * 100;
		// The tighter axis wins. For example, 900x800 gives min(75, 100) = 75, a scale of 0.75,
		// and 1600x600 gives min(133, 75), also a scale of 0.75. Screens of at least 1200x800 get
		// scale 1.
		_scalePercent = Mathf.Min( _scaleXPercent , _scaleYPercent);
		
		if( Screen.width < 1200 )
		{
			gameObject.transform.localScale = new Vector3( _scalePercent/100, _scalePercent/100, _scalePercent/100 );
		}
		
		if( Screen.height < 800 )
		{
			gameObject.transform.localScale = new Vector3( _scalePercent/100, _scalePercent/100, _scalePercent/100 );
		}
		
		if( (Screen.height >= 800) && (Screen.width >= 1200) )
		{
			gameObject.transform.localScale = new Vector3( 1f, 1f, 1f );
		}
		
		_prevScreenWidth = Screen.width;
		_prevScreenHeight = Screen.height;
	}
}
