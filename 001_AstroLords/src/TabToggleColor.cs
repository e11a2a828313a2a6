/*
 * Colours a group of tab sprites so one tab looks active and the rest inactive, with a hover
 * colour in between. Start adds click, hover and out message components to each sprite's parent,
 * which call back into this object with the button. It then resets every sprite and highlights
 * _defaultActive. A click resets all tabs and makes the clicked one active. _defaultActive then
 * tracks the active tab's parent, so hover and out leave that tab alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabToggleColor : MonoBehaviour {
	public enum typeOfColor
	{
		INACTIVE,
		HOVER,
		ACTIVE
	}
	
	#region Member Objects

	#region Public

	#endregion
	#region SerializeObjects
	
	[SerializeField]
	private GameObject _defaultActive;
	
	[SerializeField]
	private Color _inactiveColor = new Color(0.72f, 0.72f, 0.72f, 1.0f);
	
	[SerializeField]
	private Color _hoverColor = new Color(0.87f, 0.87f, 0.87f, 1.0f);
	
	[SerializeField]
	private Color _activeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	
	[SerializeField]
	private List< UISprite > _sprites = new List<UISprite >();

	#endregion
	#region Private

	#endregion
	#endregion
	
	#region MonoBehaviours
	
	
	void Start () {
		
		foreach (UISprite sprite in _sprites)
		{
			// Three messages per tab, all sent to this object. The handlers find the sprite from
			// the button passed in.
			UIButtonMessage message = sprite.transform.parent.gameObject.AddComponent<UIButtonMessage>();
			message.target = gameObject;
			message.functionName = "OnClick";
			message.trigger = UIButtonMessage.Trigger.OnClick;
			
			UIButtonMessage message1 = sprite.transform.parent.gameObject.AddComponent<UIButtonMessage>();
			message1.target = gameObject;
			message1.functionName = "OnHover";
			message1.trigger = UIButtonMessage.Trigger.OnMouseOver;
			
			UIButtonMessage message2 = sprite.transform.parent.gameObject.AddComponent<UIButtonMessage>();
			message2.target = gameObject;
			message2.functionName = "OnOut";
			message2.trigger = UIButtonMessage.Trigger.OnMouseOut;
			
		}
		
		ResetAll();
		
		if (null == _defaultActive)
		{
			return;
		}
		
		// Returns -1 when the object's sprite isn't in _sprites, and the bounds check then skips
		// highlighting.
		int activeInd = GetChildSpriteIndex(_defaultActive);
		if (_sprites.Count > activeInd && activeInd >= 0)
		{
			ChangeButtonColor(_sprites[activeInd], typeOfColor.ACTIVE);
		}
	}

	#endregion
	
	#region Public Methods
	public void OnClick(GameObject button) 
	{
		ResetAll();
		
		var ind = GetChildSpriteIndex(button);
		SetSelectedInd(ind);
	}

	public void SetSelectedInd(int selectedInd)
	{
		if (selectedInd != -1 && selectedInd < _sprites.Count)
		{
			ChangeButtonColor(_sprites[selectedInd], typeOfColor.ACTIVE);
			// Stored as the sprite's parent, the same object the button messages report, so
			// OnHover and OnOut can compare it directly.
			_defaultActive = _sprites[selectedInd].transform.parent.gameObject;
		}
	}

	public void OnHover(GameObject button)
	{
		// The active tab keeps its colour while hovered and when the pointer leaves.
		if (button != _defaultActive)
		{
			ChangeButtonColor(_sprites[GetChildSpriteIndex(button)], typeOfColor.HOVER);
		}
	}

	public void OnOut(GameObject button)
	{
		if (button != _defaultActive)
		{
			ChangeButtonColor(_sprites[GetChildSpriteIndex(button)], typeOfColor.INACTIVE);
		}
	}
	
	#endregion
	
	#region Private and protected Methods
	private void ResetAll()
	{
		foreach (UISprite sprite in _sprites)
		{
			ChangeButtonColor(sprite, typeOfColor.INACTIVE);
		}
	}
	
	/// <summary>
	/// Looks for a UISprite on the object itself, then in its children, and returns its position in
	/// _sprites, or -1 if it isn't listed.
	/// </summary>
	private int GetChildSpriteIndex(GameObject parent)
	{		
		UISprite parentSprite = parent.GetComponent<UISprite>();
		if (parentSprite == null)
		{
			parentSprite = parent.GetComponentInChildren<UISprite>();
		}		
		return _sprites.IndexOf(parentSprite);
	}

	private void ChangeButtonColor(UISprite activeSprite, typeOfColor usage)
	{
		switch (usage)
		{
		case typeOfColor.ACTIVE:
			activeSprite.color = _activeColor;
			break;
		case typeOfColor.INACTIVE:
			activeSprite.color = _inactiveColor;
			break;
		case typeOfColor.HOVER:
			activeSprite.color = _hoverColor;
			break;
		}
	}
	#endregion
}
