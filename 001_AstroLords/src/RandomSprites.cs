/*
 * On Start, gives this object's UISprite a random name from _spriteNames and makes it
 * pixel-perfect, and separately activates one random object from _sprites.
 */
using System;
using UnityEngine;

using System.Collections.Generic;


public class RandomSprites : MonoBehaviour
{
	#region Fields - Mono serialized

	[SerializeField]
	private List<string> _spriteNames;

	[SerializeField]
	private List<GameObject> _sprites;

	#endregion


	private void Start()
	{
		var sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = _spriteNames[UnityEngine.Random.Range(0, _spriteNames.Count)];

			sprite.MakePixelPerfect();
		}

		if (_sprites != null)
		{
			// The integer Random.Range excludes its upper bound, so the index is always within the
			// list.
			var index = UnityEngine.Random.Range(0, _sprites.Count);

			for (int i = 0; i < _sprites.Count; i++)
			{
				_sprites[i].SetActive(i == index);
			}
		}
	}
}
