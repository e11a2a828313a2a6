/*
 * Shows a popup with a title and description text. OnEnable registers the component in a static
 * Instance and blanks both labels, and OnDisable clears it. Show opens the
 * "Tutorial/DescriptionPopup" popup via PopUpController, fills the labels, turning null or empty
 * input into empty text, and resets the draggable panel back to its start position.
 */
using System;

using UnityEngine;

// Script for DescriptionPopUp Window
public class DescriptionPopUp : MonoBehaviour
{
	public UIDraggablePanel DraggablePanel;
    public UILabel Title, Description;

	public static DescriptionPopUp Instance { get; private set; }
	
	private void OnEnable()
	{
		Instance = this;

        Title.text = string.Empty;
        Description.text = string.Empty;
	}

	private void OnDisable()
	{
		Instance = null;
	}

	private void OnReadyClicked()
	{
		PopUpController.Instance.closePopup();
	}

	public static void Show(string title, string description)
	{
		DescriptionPopUp popup = PopUpController.Instance.showPopUp("Tutorial/DescriptionPopup").GetComponent<DescriptionPopUp>();
        
        if (String.IsNullOrEmpty(title))
        {
            popup.Title.text = string.Empty;
        }
        else
        {
            popup.Title.text = title;    
        }

        if (String.IsNullOrEmpty(description))
        {
            popup.Description.text = string.Empty;
        }
        else
        {
            popup.Description.text = description;    
        }

	    popup.DraggablePanel.ResetPosition();
	}
}
