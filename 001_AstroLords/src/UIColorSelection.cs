/*
 * At Start, three UIButtonMessage components are added to its own GameObject, routing click,
 * mouse-over and mouse-out to the methods below by name. The click handler prints the toggle's
 * checked state.
 */
using UnityEngine;

public class UIColorSelection : MonoBehaviour
{
	public UIToggle _toggle;

	public UISlicedSprite _sprite;

	private Color _before_hover_color;

	public Color _hover_color;

	public Color _unchecked_color;

	public Color _checked_color;

	private void Start()
	{
		UIButtonMessage clickMessage = base.gameObject.AddComponent<UIButtonMessage>();
		clickMessage.target = base.gameObject;
		// Messages are dispatched by method name, so these strings must match the handler names
		// declared below.
		clickMessage.functionName = "OnUnicalUIColorSelection";
		clickMessage.trigger = UIButtonMessage.Trigger.OnClick;
		UIButtonMessage hoverMessage = base.gameObject.AddComponent<UIButtonMessage>();
		hoverMessage.target = base.gameObject;
		hoverMessage.functionName = "OnHover";
		hoverMessage.trigger = UIButtonMessage.Trigger.OnMouseOver;
		UIButtonMessage outMessage = base.gameObject.AddComponent<UIButtonMessage>();
		outMessage.target = base.gameObject;
		outMessage.functionName = "OnOut";
		outMessage.trigger = UIButtonMessage.Trigger.OnMouseOut;
	}

	public void OnUnicalUIColorSelection(GameObject section)
	{
		MonoBehaviour.print(this._toggle.isChecked);
	}

	public void OnHover(GameObject section)
	{
	}

	public void OnOut(GameObject section)
	{
	}
}
