/*
 * Button that sends a smiley's symbol sequence to a target. At Start, if the object has no
 * UIButtonMessage, it adds one that routes clicks to AddSmiley. AddSmiley calls _functionName on
 * _target with _symbolSequence and does not fail when no receiver exists.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public sealed class SmileyButtonMessage : MonoBehaviour  {
	[SerializeField]
	private string _symbolSequence;

	[SerializeField]
	private string _functionName;

	[SerializeField]
	private GameObject _target;

	[SerializeField]
	private bool _resetIco;


	private void Start()
	{
		if (GetComponent<UIButtonMessage>() == null)
		{
			var button = gameObject.AddComponent<UIButtonMessage>();
			try
			{
				button.target = gameObject;
				button.functionName = "AddSmiley";
			}
			catch (Exception ex)
			{
				Debug.LogError(ex.Message);
			}
		}
	}

	private void Update()
	{
		// This also runs in the editor: ticking _resetIco applies the sprite, sizes it and adds a
		// collider once, then clears the flag.
		if (_resetIco)
		{
			var sprite = GetComponentInChildren<UISprite>();
			if (sprite != null)
			{
				sprite.spriteName = _symbolSequence;
				sprite.MakePixelPerfect();
				NGUITools.AddWidgetCollider(gameObject);
			}
			_resetIco = false;
		}
	}

	public void AddSmiley()
	{
		_target.SendMessage(_functionName, _symbolSequence,SendMessageOptions.DontRequireReceiver);
	}
};
