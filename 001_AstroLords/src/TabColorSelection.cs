/*
 * Marks one selected tab among the sections by tinting each section's child "back" UISprite. Start
 * adds three UIButtonMessage components to each section, sending click, mouse-over and mouse-out
 * by name to OnClick, OnHover and OnOut on this object. _selectedInd records the choice, so OnOut
 * can restore the right color after a hover.
 */
using UnityEngine;
using System.Collections.Generic;

public class TabColorSelection : MonoBehaviour
{
	[SerializeField] 
	public List<GameObject> _unicalListSections;
	
	public bool hover_on_checked = false;
	
	public Color _hover_color;
	public Color _unchecked_color;
	public Color _checked_color;
	
	/// <summary>
	/// Sets the single source of selection changes. False means only clicks select; true means only
	/// the public SetSelection(int) selects and clicks are ignored.
	/// </summary>
	[SerializeField] private bool _programmaticalChangeColors;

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

    /// <summary>
    /// Repaints the first section as checked on each enable, but leaves _selectedInd unchanged.
    /// </summary>
    void OnEnable()
    {
		foreach(GameObject section in _unicalListSections)
		{
			section.transform.FindChild("back").GetComponent<UISprite>().color = _unchecked_color;
		}
		if (_unicalListSections.Count > 0)
		{
			_unicalListSections[0].transform.FindChild("back").GetComponent<UISprite>().color = _checked_color;
		}
    }

	public void OnClick(GameObject section)
	{
		// IndexOf gives -1 for an object not in the list, which marks every section unchecked.
		SetSelection(_unicalListSections.IndexOf(section), false);
	}

	void SetSelection(int ind, bool programmatical)
	{
		if (programmatical != _programmaticalChangeColors) return;

		_selectedInd = ind;
		
		for(int i = 0; i < _unicalListSections.Count; i++)
		{
			GameObject section = _unicalListSections[i];
			if(i == ind)
			{
				section.transform.FindChild("back").GetComponent<UISprite>().color = _checked_color;
			}
			else
			{
				UISprite back = section.transform.FindChild("back").GetComponent<UISprite>();
				back.color = _unchecked_color;
			}
		}
	}

	public void SetSelection(int ind)
	{
		SetSelection(ind, true);
	}

	public void OnHover(GameObject section)
	{
		UISprite back = section.transform.FindChild("back").GetComponent<UISprite>();
		// Checks the color rather than the index, so a selected tab keeps its color on hover
		// unless hover_on_checked is set.
		if (hover_on_checked || back.color != _checked_color)
			back.color = _hover_color;
	}
	public void OnOut(GameObject section)
	{
		UISprite back = section.transform.FindChild("back").GetComponent<UISprite>();
		int ind = _unicalListSections.IndexOf(section);
		back.color = ind == _selectedInd ? _checked_color : _unchecked_color;
	}

	/// <summary>
	/// Defaults to 0, the same section that OnEnable paints as checked.
	/// </summary>
	int _selectedInd;
}
