/*
 * Creates one child copy of a prefab when this object is enabled and, unless _destroyOnDisable is
 * cleared, destroys it on disable. A non-empty resource path reloads the prefab on each enable,
 * from Resources or from the chosen asset bundle, replacing the serialized reference even when the
 * load returns null.
 */
using UnityEngine;

public class PrefabInstantiator : MonoBehaviour
{
    [SerializeField] private GameObject _prefab;
    [SerializeField] private string _prefabPathInResources;
    [SerializeField] private DLC.AssetBundlesEnum _bundle;
    private GameObject _instance;

    [SerializeField] private bool _destroyOnDisable = true;

    private void OnEnable()
    {
        if (!string.IsNullOrEmpty(_prefabPathInResources))
        {
            if (_bundle == DLC.AssetBundlesEnum.None)
            {
                _prefab = Resources.Load(_prefabPathInResources) as GameObject;
            }
            else
            {
                _prefab = DLC.Load(_prefabPathInResources, _bundle.ToString()) as GameObject;
            }
        }

        // With _destroyOnDisable off, the kept copy survives disable, so enabling again does not
        // make a second one.
        if (_prefab != null && _instance == null)
        {
            _instance = ClassUtils.Instantiate(_prefab, false) as GameObject;
            _instance.SetParent(gameObject);
            // Resets the local transform so the copy sits exactly on this object.
            _instance.transform.localPosition = Vector3.zero;
            _instance.transform.localScale = Vector3.one;
            _instance.transform.localRotation = Quaternion.identity;
        }
    }

    private void OnDisable()
    {
        if (_instance != null && _destroyOnDisable)
        {
            Destroy(_instance);
            _instance = null;
        }
    }
}
