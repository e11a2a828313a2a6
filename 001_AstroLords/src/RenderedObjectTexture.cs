/*
 * Shows a 3D object inside the interface: Show puts a copy of the object under the holder at the
 * given scale, on the layer of 3D objects drawn in the interface, and Hide removes it.
 */
using UnityEngine;

public class RenderedObjectTexture : MonoBehaviour
{
    [SerializeField]
    private Transform _objectHolder;

    private GameObject _shown;

    public void Show(Transform model, float scale = 1f)
    {
        Hide();
        if (model == null)
        {
            return;
        }
        Transform holder = _objectHolder != null ? _objectHolder : transform;
        _shown = (GameObject)Instantiate(model.gameObject);
        _shown.transform.parent = holder;
        _shown.transform.localPosition = Vector3.zero;
        _shown.transform.localRotation = Quaternion.identity;
        _shown.transform.localScale = Vector3.one * scale;
        _shown.SetLayerRecursively(NGUIUtils.NGUI_3D_LAYER);
        _shown.SetActive(true);
    }

    public void Hide()
    {
        if (_shown != null)
        {
            Destroy(_shown);
            _shown = null;
        }
    }

    private void OnDestroy()
    {
        Hide();
    }
}
