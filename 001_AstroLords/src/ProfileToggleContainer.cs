/*
 * Makes profile toggle items behave as an accordion in which one item at a time is open. On a
 * switch, the open item is closed first and the new one opens when its closing animation finishes.
 * Clicking the open item again closes it, unless one item must always stay open.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Container for toggle items in profile
/// </summary>
public class ProfileToggleContainer : MonoBehaviour
{
	[SerializeField] private List<ProfileToggleItem> _allSlots;

	[SerializeField] private ProfileToggleItem _currentOpenSlot;

	[SerializeField] private bool _isAlwaysOpenOne;

	[SerializeField] private bool _useColorSelection;
	[SerializeField] private Color _uncheckedColor;
	[SerializeField] private Color _checkedColor;

	private ProfileToggleItem _nextSlot;

	public List<ProfileToggleItem> AllSlots {
		get { return _allSlots; }
	}

	private void Start()
	{
		foreach (var slot in _allSlots) {
			// Colors are handed to every item before any item is opened, so the first open uses
			// the configured checked color.
			slot.SetColors(_checkedColor, _uncheckedColor);
		}

		if (_currentOpenSlot != null) {
			_currentOpenSlot.OnSlotClick(true);
		}
	}

	public void OnSlotClick(GameObject obj)
	{
		var item = obj.GetComponent<ProfileToggleItem>();

		if (_currentOpenSlot == item) {
			if (!_isAlwaysOpenOne) {
				// Passing true still closes the item, because ProfileToggleItem reverses whenever
				// it is open.
				_currentOpenSlot.OnSlotClick(true);
				_currentOpenSlot = null;
			}
		} else {
			if (_currentOpenSlot != null) {
				_currentOpenSlot.OnSlotClick(false);
				// The new item is opened by OnClickedSlotAnimationFinish only after the old item
				// has finished closing.
				_currentOpenSlot.OnAnimationFinished += OnClickedSlotAnimationFinish;
			} else {
				item.OnSlotClick(true);
			}

			_currentOpenSlot = item;
			_nextSlot = item;
		}
	}

	private void OnClickedSlotAnimationFinish(ProfileToggleItem slot)
	{
		// Unsubscribes first so each closing animation opens the pending slot just once.
		slot.OnAnimationFinished -= OnClickedSlotAnimationFinish;
		_nextSlot.OnSlotClick(true);
	}

	
}
