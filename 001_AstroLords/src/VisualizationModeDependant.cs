/*
 * An object shown only in some visualization modes (the master config names the mode; "normal"
 * when the player turns the modes off): each instance is active while the current mode is one of
 * its modes.
 */
using System.Collections.Generic;
using UnityEngine;

public class VisualizationModeDependant : MonoBehaviour
{
    private static readonly List<VisualizationModeDependant> _instances = new List<VisualizationModeDependant>();
    private static string _visualizationMode = "normal";

    [SerializeField]
    private List<string> _shownInModes = new List<string>();

    public static string VisualizationMode
    {
        get { return _visualizationMode; }
        set
        {
            _visualizationMode = value;
            foreach (VisualizationModeDependant instance in _instances.ToArray())
            {
                instance.Apply();
            }
        }
    }

    private void Awake()
    {
        _instances.Add(this);
        Apply();
    }

    private void OnDestroy()
    {
        _instances.Remove(this);
    }

    private void Apply()
    {
        gameObject.SetActive(_shownInModes.Contains(_visualizationMode));
    }
}
