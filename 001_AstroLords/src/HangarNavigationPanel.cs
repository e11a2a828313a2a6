/*
 * Loads the "base" scene when the base navigation button is clicked.
 */
using UnityEngine;

public class HangarNavigationPanel : MonoBehaviour 
{
	[SerializeField]
	UIEventListener _baseNavigationButton;

	void Start()
	{
		_baseNavigationButton.onClick += NavigateToBaseButton_Click;
	}

	void NavigateToBaseButton_Click(GameObject sender)
	{
		Scene.LoadScene("base");
	}
}
