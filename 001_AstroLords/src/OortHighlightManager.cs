/*
 * The highlighted place of the Oort scene: the point the player marked with a long tap, or
 * the place a selection turned the camera to. Its marker lies on the sphere of Radius.
 */
using AstroLords.Base;
using UnityEngine;

public class OortHighlightManager : MonoBehaviour
{
    [SerializeField]
    private float _radius = 15f;

    [SerializeField]
    private GameObject _marker;

    private IReadonlyOortLocationModel _highlightedPos = new OortLocationModel(0f, 0f);

    public static OortHighlightManager Instance { get; private set; }

    public float Radius
    {
        get { return _radius; }
    }

    /// <summary>
    /// Whether the marker is shown: from the first highlight on.
    /// </summary>
    public bool ViewEnabled { get; private set; }

    public IReadonlyOortLocationModel HighlightedPos
    {
        get { return _highlightedPos; }
        set
        {
            _highlightedPos = value ?? new OortLocationModel(0f, 0f);
            UpdateMarker();
        }
    }

    public void OnHighlightTap(OortLocationModel location)
    {
        ViewEnabled = true;
        HighlightedPos = location;
    }

    private void Awake()
    {
        Instance = this;
        UpdateMarker();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void UpdateMarker()
    {
        if (_marker == null)
        {
            return;
        }
        _marker.SetActive(ViewEnabled);
        _marker.transform.localPosition = GeometryUtils.getSphereLocation(_highlightedPos, _radius);
    }
}
