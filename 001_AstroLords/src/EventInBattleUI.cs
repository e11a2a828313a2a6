/*
 * One battle-message line: Show replaces its label text, while CreateEventUI clones a prefab under
 * a parent and sets its text and colour.
 */
using UnityEngine;

public class EventInBattleUI : MonoBehaviour {

	[SerializeField]
	private UILabel _name = null;

	public static EventInBattleUI CreateEventUI(string body,GameObject prefab, GameObject parent, Color color)
	{
		GameObject objModel = NGUITools.AddChild(parent, prefab);
		objModel.SetActive(true);
		objModel.GetComponent<EventInBattleUI>()._name.text = body;
		objModel.GetComponent<EventInBattleUI>()._name.color = color;
		return objModel.GetComponent<EventInBattleUI>();
	}
	public void Show(string message)
	{
		_name.text = message;
	}

}
