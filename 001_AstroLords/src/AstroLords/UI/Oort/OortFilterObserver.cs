/*
 * Binds a UICheckbox to the Oort base filter. When the observed flags change, the box is checked
 * if every listened flag is set or the filter holds All. A player click sends OnFilterChange with
 * this observer to the UI message receiver, which can read listenFlags and isChecked.
 */
using UnityEngine;

namespace AstroLords.UI.Oort
{
	/// <summary>
	/// A checkbox of the Oort screen's filter: checked while the filter holds all its flags; a
	/// click asks OortUiController.OnFilterChange to add or remove them.
	/// </summary>
	[RequireComponent(typeof(UICheckbox))]
	public class OortFilterObserver : BaseDataTypeObserverBehaviour<FilterOortBasesFlags>
	{
		private const string FunctionName = "OnFilterChange";

		[SerializeField]
		private FilterOortBasesFlags[] _listenFlags;

		private UICheckbox _checkbox;

		public override void Init ()
		{
			_checkbox = GetComponent<UICheckbox> ();
			base.Init ();
			_checkbox.eventReceiver = gameObject;
			_checkbox.functionName = "OnCheckboxChange";
		}

		public override void Dealloc ()
		{
			_checkbox.eventReceiver = null;
			_checkbox = null;
			base.Dealloc ();
		}

		public FilterOortBasesFlags[] listenFlags {
			get {
				return _listenFlags;
			}
		}

		public bool isChecked {
			get {
				return _checkbox.isChecked;
			}
		}

		protected override void DataHasChanged (string key, FilterOortBasesFlags data)
		{
			// The receiver is detached while isChecked is set, so this data-driven change cannot
			// reach OnCheckboxChange and send a filter change back.
			_checkbox.eventReceiver = null;
			bool check = true;
			foreach (FilterOortBasesFlags flag in _listenFlags) {
				check = check && (data & flag) != 0;
			}
			_checkbox.isChecked = check || (data & FilterOortBasesFlags.All) != 0;
			_checkbox.eventReceiver = gameObject;
			base.DataHasChanged (key, data);
		}

		private void OnCheckboxChange (bool isChecked)
		{
			AppFacade.UiSendMessageReceiver.SendMessage (FunctionName, this);
		}
	}
}
