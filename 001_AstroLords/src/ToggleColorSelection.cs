/*
 * Tints each section's child "back" UISlicedSprite as a toggle group. Start routes click,
 * mouse-over and mouse-out from every section to OnClick, OnHover and OnOut here. A single saved
 * color, _before_hover_color, is taken on hover and put back on mouse-out.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleColorSelection : MonoBehaviour
{
	[SerializeField] 
	public List<GameObject> _unicalListSections;
	
	private Color _before_hover_color;
	public bool hover_on_checked = false;

	public Color _hover_color;
	public Color _unchecked_color;
	public Color _checked_color;
	
	void Start()
	{

		foreach(GameObject section in _unicalListSections)
		{
			UIButtonMessage onClick = section.AddComponent<UIButtonMessage>();
			onClick.target = gameObject;
			onClick.functionName = "OnClick";
			onClick.trigger = UIButtonMessage.Trigger.OnClick;
			
			UIButtonMessage onHover = section.AddComponent<UIButtonMessage>();
			onHover.target = gameObject;
			onHover.functionName = "OnHover";
			onHover.trigger = UIButtonMessage.Trigger.OnMouseOver;
			
			UIButtonMessage onOut = section.AddComponent<UIButtonMessage>();
			onOut.target = gameObject;
			onOut.functionName = "OnOut";
			onOut.trigger = UIButtonMessage.Trigger.OnMouseOut;
		}
	}
	
	
	public void OnClick(GameObject section)
	{
		foreach(GameObject s in _unicalListSections)
		{
			// For the clicked section, updates the saved color to match its UIToggle state, so the
			// following OnOut shows checked or unchecked. Every other section is painted unchecked
			// at once.
			if(section == s && s.GetComponent<UIToggle>().isChecked)
			{
				_before_hover_color = _checked_color;
			}
			else if(section == s && !s.GetComponent<UIToggle>().isChecked)
			{
				_before_hover_color = _unchecked_color;
			}
			else
			{
				UISlicedSprite back = s.transform.FindChild("back").GetComponent<UISlicedSprite>();
				back.color = _unchecked_color;
			}
		}
	}
	
	public void OnHover(GameObject section)
	{
		UISlicedSprite back = section.transform.FindChild("back").GetComponent<UISlicedSprite>();
		// Saved before the hover tint is applied, so OnOut can restore whatever the section
		// showed.
		_before_hover_color = back.color;
		if (hover_on_checked || back.color != _checked_color)
			back.color = _hover_color;
	}
	public void OnOut(GameObject section)
	{
		UISlicedSprite back = section.transform.FindChild("back").GetComponent<UISlicedSprite>();

		back.color = _before_hover_color;
	}
}
