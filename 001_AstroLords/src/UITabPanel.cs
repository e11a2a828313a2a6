/*
 * Has no behavior; Start and Update are both empty.
 */
using UnityEngine;

public class UITabPanel : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }
}
