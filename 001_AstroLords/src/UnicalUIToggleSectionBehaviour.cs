/*
 * Keeps a list of collapsible sections in which opening one closes the others. Init and AddSection
 * hook each section so that its click reaches onUnicalSectionClick and its UIButtonTween reports
 * completion to onUnicalSectionTweenComplete. A click toggles off every other checked section and
 * plays its tween backwards. When a tween finishes, delayed callbacks refresh the draggable panel,
 * optionally spring it to the opened section, and flag any attached table to reposition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnicalUIToggleSectionBehaviour : BaseBehaviour
{
	[SerializeField]
	private List<GameObject> _unicalListSections;

	[SerializeField]
	private UIDraggablePanel _draggablePanel;

	[SerializeField]
	private Vector3 _offset;

	[SerializeField]
	private bool _springToTween;

	[SerializeField]
	private bool _isScrolledToFirst = true;

	/// <summary>
	/// Returns null when the list is missing or the index is out of range.
	/// </summary>
	public GameObject GetSectionByInd(int ind)
	{
		if (this._unicalListSections == null || ind < 0 || ind >= this._unicalListSections.Count)
		{
			return null;
		}
		return this._unicalListSections[ind];
	}

	public override void Init()
	{
		base.Init();
		// A missing list becomes empty so that later adds and lookups have a list to use.
		if (this._unicalListSections == null)
		{
			this._unicalListSections = new List<GameObject>();
		}
		foreach (GameObject section in this._unicalListSections)
		{
			this.handleSection(section);
		}
	}

	/// <summary>
	/// A UIButtonMessage is added unless the first one found already calls onUnicalSectionClick.
	/// Every section must carry a UIButtonTween, whose completion is routed back to this component.
	/// </summary>
	private void handleSection(GameObject section)
	{
		if ((section.GetComponent<UIButtonMessage>() != null && section.GetComponent<UIButtonMessage>().functionName != "onUnicalSectionClick") || section.GetComponent<UIButtonMessage>() == null)
		{
			UIButtonMessage uIButtonMessage = section.AddComponent<UIButtonMessage>();
			uIButtonMessage.target = base.gameObject;
			uIButtonMessage.functionName = "onUnicalSectionClick";
			uIButtonMessage.trigger = UIButtonMessage.Trigger.OnClick;
		}
		UIButtonTween component = section.GetComponent<UIButtonTween>();
		component.eventReceiver = base.gameObject;
		component.callWhenFinished = "onUnicalSectionTweenComplete";
	}

	public void AddSection(GameObject section)
	{
		this.handleSection(section);
		this._unicalListSections.Add(section);
		// Closes every section afterwards, including the new one if its toggle was checked.
		this.CloseAllSections();
	}

	public void RemoveSection(GameObject section)
	{
		this._unicalListSections.Remove(section);
	}

	public override void Dealloc()
	{
		this._unicalListSections = null;
		base.Dealloc();
	}

	public bool ContainsSection(GameObject section)
	{
		return this._unicalListSections.Contains(section);
	}

	public void onUnicalSectionClick(GameObject section)
	{
		// With a single section there is nothing to collapse, so clicks are ignored.
		if (this._unicalListSections == null || this._unicalListSections.Count == 1)
		{
			return;
		}
		if (this._isScrolledToFirst)
		{
			UIScrollBar[] array = base.gameObject.GetComponentsInChildren<UIScrollBar>();
			for (int i = 0; i < array.Length; i++)
			{
				array[i].scrollValue = 0f;
			}
		}
		// The clicked section is skipped; CloseAllSections passes null, so no section is skipped
		// then. OnClick toggles a checked toggle off, and Play(false) runs its tween in reverse.
		foreach (GameObject current in this._unicalListSections)
		{
			if (!(section == current))
			{
				UIToggle component = current.GetComponent<UIToggle>();
				if (!(null == component) && component.isChecked)
				{
					component.OnClick();
					current.GetComponent<UIButtonTween>().Play(false);
				}
			}
		}
	}

	public void CloseAllSections()
	{
		this.onUnicalSectionClick(null);
	}

	public void onUnicalSectionTweenComplete(UITweener tween)
	{
		// Runs 0.05 seconds later. Toggling enabled re-initialises the panel before it is pulled
		// back inside its bounds. For forward tweens only, the spring target is _offset minus the
		// local position of the section's parent.
		MonoBehaviourInstance.ExecuteAfterDelay(0.05f, delegate
		{
			if (null != this._draggablePanel)
			{
				this._draggablePanel.enabled = false;
				this._draggablePanel.enabled = true;
				this._draggablePanel.RestrictWithinBounds(true);
				if (this._springToTween && tween.direction == AnimationOrTween.Direction.Forward)
				{
					Vector3 pos = this._offset - tween.transform.parent.localPosition;
					SpringPanel.Begin(this._draggablePanel.gameObject, pos, 10f);
				}
			}
			ExtendedUITable extendedTable = base.GetComponent<ExtendedUITable>();
			if (extendedTable != null)
			{
				extendedTable.repositionNow = true;
			}
			MissionsUITable missionsTable = base.GetComponent<MissionsUITable>();
			if (missionsTable != null)
			{
				missionsTable.repositionNow = true;
			}
			UITable table = base.GetComponent<UITable>();
			if (table != null)
			{
				table.repositionNow = true;
			}
		});
		// A second pass at 0.1 seconds repeats the spring and the bounds restriction after the
		// tables have been flagged for repositioning.
		MonoBehaviourInstance.ExecuteAfterDelay(0.1f, delegate
		{
			if (null != this._draggablePanel)
			{
				if (this._springToTween && tween.direction == AnimationOrTween.Direction.Forward)
				{
					Vector3 pos = this._offset - tween.transform.parent.localPosition;
					SpringPanel.Begin(this._draggablePanel.gameObject, pos, 10f);
				}
				this._draggablePanel.RestrictWithinBounds(true);
			}
		});
	}
}
