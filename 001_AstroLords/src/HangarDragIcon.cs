/*
 * Keeps one icon in the scene that follows the cursor while a hangar slot's weapon is dragged;
 * every static member works through the instance registered in Awake, which starts hidden.
 */
using System;
using UnityEngine;


public class HangarDragIcon : MonoBehaviour
{
	private static HangarDragIcon _instance = null;

	[SerializeField]
	private Camera _camera;
	[SerializeField]
	private UISprite _icon;

	private IHangarSlot _slot;

	public static IHangarSlot slot
	{
		get
		{
			return _instance._slot;
		}
	}

	public static Vector2 position
	{
		get
		{
			return _instance.transform.position;
		}
	}

	/// <summary>
	/// Must run before any static member is used, or _instance is null and they throw.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		Hide();
	}

	public static void UpdatePosition()
	{
		_instance.transform.position = _instance._camera.ScreenToWorldPoint(AstroInput.mousePosition);
	}

	public static void Show(IHangarSlot slot)
	{
		if (slot == null)
		{
			throw new ArgumentNullException("slot");
		}

		_instance.gameObject.SetActive(true);
		_instance._icon.spriteName = slot.weapon.SpriteName;
		_instance._slot = slot;
	}

	public static void Hide()
	{
		_instance.gameObject.SetActive(false);
		_instance._slot = null;
	}
}
