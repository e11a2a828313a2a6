/*
 * Wires two optional NGUI buttons to scene loads: the base button loads "base" and the Oort cloud
 * button loads "hangar".
 */
using UnityEngine;


public class ArenaNavigationPanel : MonoBehaviour
{
    [SerializeField]
    private UIEventListener _baseNavigationButton;

    [SerializeField]
    private UIEventListener _oortCloudNavigationButton;




    void Start()
    {
        // An unassigned button is skipped, so the panel still works when either button or both are
        // missing.
        if (_baseNavigationButton != null)
        {
            _baseNavigationButton.onClick += NavigateToBaseButton_Click;
        }

        if (_oortCloudNavigationButton != null)
        {
            _oortCloudNavigationButton.onClick += NavigateToHangarButton_Click;
        }
    }


    private void NavigateToBaseButton_Click(GameObject sender)
    {
        Scene.LoadScene("base", false, false, null);
    }

    private void NavigateToHangarButton_Click(GameObject sender)
    {
        Scene.LoadScene("hangar", false, false, null);
    }

}
