/*
 * Each click flips the active state of both cameras.
 */
using UnityEngine;

public class CameraSelection : MonoBehaviour {
    public GameObject cam1;
    public GameObject cam2;
    private void OnClick()
    {
        cam1.SetActive(!cam1.activeSelf);
        cam2.SetActive(!cam2.activeSelf);
    }
}
