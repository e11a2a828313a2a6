/*
 * Switches between the quest and event tables: each tab click activates its own table and
 * deactivates the other. Until the first click, both tables keep their scene state.
 */
using UnityEngine;

public class QuestPanelControl : MonoBehaviour 
{
	[SerializeField] UIEventListener _tab_events;
	[SerializeField] UIEventListener _tab_quests;
	
	[SerializeField] GameObject _quests_table;
	[SerializeField] GameObject _events_table;

	void Start () 
	{
		_tab_events.onClick += OnTabEventClick;
		_tab_quests.onClick += OnTabQuestClick;
	}
	
	void Update () 
	{
	}
	
	void OnTabEventClick(GameObject sender)
	{
		_quests_table.SetActive(false);
		_events_table.SetActive(true);
	}
	
	void OnTabQuestClick(GameObject sender)
	{
		_quests_table.SetActive(true);
		_events_table.SetActive(false);
	}
}
