/*
 * Exposes serialized GUI references read-only through a static Instance that Awake sets and
 * OnDestroy clears. The most recently awakened view replaces any earlier one.
 */
using UnityEngine;

/// <summary>
///  Части GUI в нойкуллах
/// </summary>
public class OortGUIView : MonoBehaviour
{
    [SerializeField] private GameObject _radar;
    [SerializeField] private Transform _bottomPanel;
    [SerializeField] private Transform _topPanel;
    [SerializeField] private Camera _uiCamera;
    [SerializeField] private GameObject _gridView;

    public GameObject radar { get { return _radar; } }
    public Transform bottomPanel { get { return _bottomPanel; } }
    public Transform topPanel { get { return _topPanel; } }
    public Camera uiCamera { get { return _uiCamera; } }
    public GameObject gridView { get { return _gridView; } }
    /// <summary>
    /// Null until a view has awakened, and null again once it is destroyed.
    /// </summary>
    public static OortGUIView Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
