/*
 * When the current resource quality index is 0, keeps the sprite scaled up by _scale: whenever its
 * sprite name changes, the sprite is made pixel-perfect and its transform is multiplied by _scale.
 */
using UnityEngine;



public class ScaleOnLowQuality : MonoBehaviour
{
	#region Fields - Mono serialized

	[SerializeField]
	private UISprite _sprite;

	[SerializeField]
	private float _scale = 2f;

	#endregion

	private Transform _cachedTransform;

	private string _currSpriteName = string.Empty;

	private int _quality;


	private void Start()
	{
		if (_sprite == null)
		{
			_sprite = GetComponent<UISprite>();
			if (_sprite == null)
				return;
		}

		_quality = QualityResourcesController.GetCurrResourceQualityInd();
		if (_quality != 0)
			return;

		_cachedTransform = _sprite.transform;

		OnSpriteChanged();
	}

	private void OnEnable()
	{
		OnSpriteChanged();
	}

	private void Update()
	{
		// Polling the name every frame catches sprite swaps made elsewhere, and the stored name
		// keeps the same sprite from being scaled again.
		if (_sprite != null && _sprite.spriteName != _currSpriteName)
		{
			OnSpriteChanged();
		}
	}

	private void OnSpriteChanged()
	{
		if (_quality != 0 || _cachedTransform == null)
			return;

		_sprite.MakePixelPerfect();
		_currSpriteName = _sprite.spriteName;
		_cachedTransform.localScale = _cachedTransform.localScale * _scale;
	}
}
