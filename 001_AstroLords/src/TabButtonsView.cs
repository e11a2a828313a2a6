/*
 * Runs a tab strip. SetSelected shows the tab and the active-button object at one index, hides
 * that index's dimmer, flips all the others, and then raises OnTabChanged. Button presses go
 * through OnTabPressed, which maps the sender to its index in _tabButtonSenders. An optional
 * predicate passed to Init can veto a tab.
 */
using System;
using UnityEngine;

using System.Collections.Generic;


public class TabButtonsView : MonoBehaviour
{
	#region Fields - Mono serialized

	/// <summary>
	/// -1 leaves the current tab as it is on enable; any other value is selected again on every
	/// enable.
	/// </summary>
	[SerializeField]
	private int _activatedTabOnEnable = -1;

	[SerializeField]
	private List<GameObject> _dimmers;

	[SerializeField]
	private List<GameObject> _activeTabButton;

	[SerializeField]
	private List<GameObject> _tabs;

	[SerializeField]
	private List<GameObject> _tabButtonSenders;

	#endregion

	public event Action<int> OnTabChanged;

	private Func<int, bool> _canActivateTab; 

	private void OnEnable()
	{
		if (_activatedTabOnEnable != -1)
		{
			SetSelected(_activatedTabOnEnable);
		}
	}

	public void Init(Func<int, bool> canActivateTab)
	{
		_canActivateTab = canActivateTab;
	}

	public void SetSelected(int ind )
	{
		if (_canActivateTab!= null && !_canActivateTab(ind))
			return;

		if (_dimmers != null)
		{
			for (int i = 0; i < _dimmers.Count; i++)
			{
				_dimmers[i].SetActive(i != ind);
			}
		}

		if (_activeTabButton != null)
		{
			for (int i = 0; i < _activeTabButton.Count; i++)
			{
				_activeTabButton[i].SetActive(i == ind);
			}
		}

		if (_tabs != null)
		{
			for (int i = 0; i < _tabs.Count; i++)
			{
				_tabs[i].SetActive(i == ind);
			}
		}

		if (OnTabChanged != null)
		{
			OnTabChanged(ind);
		}
	}

	public void OnTabPressed(GameObject sender)
	{
		var ind = _tabButtonSenders.IndexOf(sender);
		if (ind == -1)
			return;

		SetSelected(ind);
	}
}
