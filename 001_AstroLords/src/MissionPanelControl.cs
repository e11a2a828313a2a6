/*
 * Filters a list of mission rows with ten checkboxes: six for mission type, three for status (in
 * progress, done, saved) and one master box. Start checks every box and subscribes the handlers.
 * The master box gets CheckAllOnClick before OnStateChange, so on its click the other boxes are
 * already set when the count and the filter run. OnStateChange keeps checkedCount in step with the
 * boxes. It then hides every row, re-shows those whose type box is checked, and re-hides any whose
 * status boxes are unchecked.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionPanelControl : MonoBehaviour 
{
	[SerializeField] UITable table;
	[SerializeField] List<MissionControl> missions;
	[SerializeField] UIEventListener _checkAll;
	[SerializeField] UIEventListener _checkInProgress;
	[SerializeField] UIEventListener _checkDone;
	[SerializeField] UIEventListener _checkSaved;
	[SerializeField] UIEventListener _checkAllies;
	[SerializeField] UIEventListener _checkExplorations;
	[SerializeField] UIEventListener _checkIncomingAttacks;
	[SerializeField] UIEventListener _checkMyAttacks;
	[SerializeField] UIEventListener _checkEspionage;
	[SerializeField] UIEventListener _checkPirateRaids;
	/// <summary>
	/// Starts at 10 to match the ten boxes that Start checks.
	/// </summary>
	private int checkedCount = 10;
	void Start () 
	{

		//Missions Panel
		_checkAll.GetComponent<UICheckbox>().isChecked = true;
		_checkAllies.GetComponent<UICheckbox>().isChecked = true;
		_checkDone.GetComponent<UICheckbox>().isChecked = true;
		_checkEspionage.GetComponent<UICheckbox>().isChecked = true;
		_checkExplorations.GetComponent<UICheckbox>().isChecked = true;
		_checkIncomingAttacks.GetComponent<UICheckbox>().isChecked = true;
		_checkInProgress.GetComponent<UICheckbox>().isChecked = true;
		_checkMyAttacks.GetComponent<UICheckbox>().isChecked = true;
		_checkPirateRaids.GetComponent<UICheckbox>().isChecked = true;
		_checkSaved.GetComponent<UICheckbox>().isChecked = true;
		
		_checkAll.onClick += CheckAllOnClick;
		_checkAll.onClick += OnStateChange;
		_checkAllies.onClick += OnStateChange;
		_checkDone.onClick += OnStateChange;
		_checkEspionage.onClick += OnStateChange;
		_checkExplorations.onClick += OnStateChange;
		_checkIncomingAttacks.onClick += OnStateChange;
		_checkInProgress.onClick += OnStateChange;
		_checkMyAttacks.onClick += OnStateChange;
		_checkPirateRaids.onClick += OnStateChange;
		_checkSaved.onClick += OnStateChange;
	}

	void Update () 
	{
		
	}

	void FillTable ()
	{

	}

	/// <summary>
	/// Copies the master box's new state onto the nine other boxes.
	/// </summary>
	void CheckAllOnClick (GameObject sender)
	{
		if (sender.GetComponent<UICheckbox>().isChecked) 
		{
			_checkAllies.GetComponent<UICheckbox>().isChecked = true;
			_checkDone.GetComponent<UICheckbox>().isChecked = true;
			_checkEspionage.GetComponent<UICheckbox>().isChecked = true;
			_checkExplorations.GetComponent<UICheckbox>().isChecked = true;
			_checkIncomingAttacks.GetComponent<UICheckbox>().isChecked = true;
			_checkInProgress.GetComponent<UICheckbox>().isChecked = true;
			_checkMyAttacks.GetComponent<UICheckbox>().isChecked = true;
			_checkPirateRaids.GetComponent<UICheckbox>().isChecked = true;
			_checkSaved.GetComponent<UICheckbox>().isChecked = true;
		}
		else
		{
			_checkAllies.GetComponent<UICheckbox>().isChecked = false;
			_checkDone.GetComponent<UICheckbox>().isChecked = false;
			_checkEspionage.GetComponent<UICheckbox>().isChecked = false;
			_checkExplorations.GetComponent<UICheckbox>().isChecked = false;
			_checkIncomingAttacks.GetComponent<UICheckbox>().isChecked = false;
			_checkInProgress.GetComponent<UICheckbox>().isChecked = false;
			_checkMyAttacks.GetComponent<UICheckbox>().isChecked = false;
			_checkPirateRaids.GetComponent<UICheckbox>().isChecked = false;
			_checkSaved.GetComponent<UICheckbox>().isChecked = false;
		}
	}

	void OnStateChange (GameObject sender) 
	{
		// Counts the sender's own change. Unchecking any box also clears the master box, because
		// not everything is checked any more.
		if(sender.GetComponent<UICheckbox>().isChecked)
		{
			checkedCount++;
		}
		else if(!sender.GetComponent<UICheckbox>().isChecked)
		{
			checkedCount--;
			_checkAll.GetComponent<UICheckbox>().isChecked = false;
		}
		// For the master box the plus or minus one is overridden: either all ten boxes are checked
		// (count 10) or none are (count 0).
		if(sender.GetComponent<UICheckbox>().isChecked && sender.tag == "check_all")
		{
			checkedCount = 10;
		}
		else if(!sender.GetComponent<UICheckbox>().isChecked && sender.tag == "check_all")
		{
			checkedCount = 0;
		}
		// Tags come from the scene. A row needs both a checked type box and a checked status box
		// to show. So if a type box is checked when the count had fallen to zero, the three status
		// boxes are checked too. The count becomes 4: the sender plus those three.
		if(sender.GetComponent<UICheckbox>().isChecked && checkedCount == 1 && sender.tag == "check_type")
		{
			_checkInProgress.GetComponent<UICheckbox>().isChecked = true;
			_checkDone.GetComponent<UICheckbox>().isChecked = true;
			_checkSaved.GetComponent<UICheckbox>().isChecked = true;
			checkedCount = 4;
		}
		// The same rule the other way round: a status box checked from zero also checks all six
		// type boxes, giving a count of 7.
		if(sender.GetComponent<UICheckbox>().isChecked && checkedCount == 1 && sender.tag == "check_status")
		{
			_checkAllies.GetComponent<UICheckbox>().isChecked = true;
			_checkEspionage.GetComponent<UICheckbox>().isChecked = true;
			_checkExplorations.GetComponent<UICheckbox>().isChecked = true;
			_checkIncomingAttacks.GetComponent<UICheckbox>().isChecked = true;
			_checkMyAttacks.GetComponent<UICheckbox>().isChecked = true;
			_checkPirateRaids.GetComponent<UICheckbox>().isChecked = true;
			checkedCount = 7;
		}
		
		print(checkedCount);
		
		// Hiding everything first lets the pass below only turn rows on for matching types. A type
		// not handled in the switch stays hidden.
		foreach(MissionControl control in missions)
		{
			control.gameObject.SetActive(false);
		}
		
		foreach(MissionControl control in missions)
		{
			switch(control.mission_type)
			{
			case MissionControl.MissionType.espionage: 
				if(_checkEspionage.GetComponent<UICheckbox>().isChecked)
				{
					control.gameObject.SetActive(true);
				}
				break;
			case MissionControl.MissionType.explore: 
				if(_checkExplorations.GetComponent<UICheckbox>().isChecked)
				{
					control.gameObject.SetActive(true);
				}
				break;
			case MissionControl.MissionType.incomingAttack: 
				if(_checkIncomingAttacks.GetComponent<UICheckbox>().isChecked)
				{
					control.gameObject.SetActive(true);
				}
				break;
			case MissionControl.MissionType.myAttack: 
				if(_checkMyAttacks.GetComponent<UICheckbox>().isChecked)
				{
					control.gameObject.SetActive(true);
				}
				break;
			case MissionControl.MissionType.pirateRaid:
				if(_checkPirateRaids.GetComponent<UICheckbox>().isChecked)
				{
					control.gameObject.SetActive(true);
				}
				break;
			case MissionControl.MissionType.allies: 
				if(_checkAllies.GetComponent<UICheckbox>().isChecked)
				{
					control.gameObject.SetActive(true);
				}
				break;
			}
			// Status then narrows the result. In-progress rows need the in-progress box, other
			// rows need the done box, and saved rows also need the saved box. For example, a
			// saved, finished espionage row shows only when espionage, done and saved are all
			// checked.
			if(control.in_progress && !_checkInProgress.GetComponent<UICheckbox>().isChecked)
			{
				control.gameObject.SetActive(false);
			}
			if(!control.in_progress && !_checkDone.GetComponent<UICheckbox>().isChecked)
			{
				control.gameObject.SetActive(false);
			}
			if(control.saved && !_checkSaved.GetComponent<UICheckbox>().isChecked)
			{
				control.gameObject.SetActive(false);
			}
			// Runs once per row, inside the loop, after that row's visibility is final.
			table.Reposition ();
		}
	}
}
