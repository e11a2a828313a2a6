/*
 * Clicking any science entry activates the shared info object and starts the coroutine from
 * open_fake.Show on it. Clicking a tab hides all four tables, then shows the one matching the
 * tab's GameObject name.
 */
using UnityEngine;

public class SciencePanelControl : MonoBehaviour 
{
	[SerializeField] UIEventListener[] _science;
	[SerializeField] UIEventListener[] _tab_buttons;
	
	[SerializeField] GameObject _science_info;
	
	[SerializeField] GameObject _attack_table;
	[SerializeField] GameObject _defense_table;
	[SerializeField] GameObject _construction_table;
	[SerializeField] GameObject _leadership_table;
	
	void Start () 
	{
		foreach(UIEventListener science in _science)
		{
			science.onClick += OnScienceClick;
		}
		
		foreach(UIEventListener tab in _tab_buttons)
		{
			tab.onClick += OnTabBtnClick;
		}
	}
	
	void OnScienceClick(GameObject sender)
	{
		_science_info.SetActive (true);
		StartCoroutine(open_fake.Show(_science_info));
	}
	
	void OnTabBtnClick(GameObject sender)
	{
		_attack_table.SetActive(false);
		_defense_table.SetActive(false);
		_construction_table.SetActive(false);
		_leadership_table.SetActive(false);
		
		// Matches on sender.name, so the tab objects must be named attack_tab, defense_tab,
		// construction_tab or leadership_tab. Any other name leaves all four tables hidden.
		switch(sender.name)
		{
		case "attack_tab":
			_attack_table.SetActive(true);
			break;
		case "defense_tab":
			_defense_table.SetActive(true);
			break;
		case "construction_tab":
			_construction_table.SetActive(true);
			break;
		case "leadership_tab":
			_leadership_table.SetActive(true);
			break;
		}
	}
}
