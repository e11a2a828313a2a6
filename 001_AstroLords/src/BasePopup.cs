/*
 * A shop popup base that observes a ShopLotInfo and refuses to start without a PopupType. It can
 * attach itself to a parent draggable panel, so that drags over the popup move that panel. It also
 * adds child objects beneath itself through NGUITools.
 */
using AstroLords.UI.Shop;
using AstroLords.UI.Shop.Popup;
using AstroLords.Domain;
using UnityEngine;

public class BasePopup : BaseDataTypeObserverBehaviour<ShopLotInfo>
{
	public PopupType PopupType;
	protected UIDraggablePanel ParentUIDraggablePanel;

	public virtual void Awake()
	{
		// PopupType must be set in the inspector; leaving it at None makes Awake throw, so a
		// misconfigured popup fails as soon as it loads.
		if(PopupType == PopupType.None)
		{
			throw new System.Exception("BasePopup init fail");
		}
	}

	public void SetDraggablePanel(GameObject panel)
	{
		if(panel == null)
		{
			return;
		}

		var draggablePanel = panel.GetComponent<UIDraggablePanel>();
		if(draggablePanel != null)
		{
			SetDraggablePanel(draggablePanel);
		}
	}

	/// <summary>
	/// The panel is always stored, but drag forwarding is wired only when this object has a
	/// Collider. An existing UIDragPanelContents is reused, so calling this again just points it at
	/// the new panel.
	/// </summary>
	public void SetDraggablePanel(UIDraggablePanel panel)
	{
		ParentUIDraggablePanel = panel;
		var windowCollider = this.GetComponent<Collider>();
		if(windowCollider != null)
		{
			var dragArea = this.GetComponent<UIDragPanelContents>();
			if(dragArea == null)
			{
				dragArea = this.gameObject.AddComponent<UIDragPanelContents>();
			}
			
			dragArea.draggablePanel = ParentUIDraggablePanel; 
		}
	}

	//--------------------------------------
	//Добавление потомка
	//--------------------------------------
	public GameObject AddChild(UIBuilder childPrefab)
	{
		return NGUITools.AddChild(gameObject, childPrefab.gameObject);
	}

	public GameObject AddChild(GameObject childPrefab)
	{
		return NGUITools.AddChild(gameObject, childPrefab);
	}

	/// <summary>
	/// The position is applied after the child is created, so it is relative to this popup and not
	/// to the world.
	/// </summary>
	public GameObject AddChild(UIBuilder childPrefab, Vector3 localPosition)
	{
		var child = AddChild(childPrefab);
		child.transform.localPosition = localPosition;
		return child;
	}

	public GameObject AddChild(GameObject childPrefab, Vector3 localPosition)
	{
		var child = AddChild(childPrefab);
		child.transform.localPosition = localPosition;
		return child;
	}
}
