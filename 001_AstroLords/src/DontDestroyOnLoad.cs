/*
 * Calls Unity's DontDestroyOnLoad in Awake, passing this component when _destroyOnLogout is true
 * and its GameObject otherwise.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    [SerializeField]
    bool _destroyOnLogout = true;

    private void Awake()
    {
        if (_destroyOnLogout) DontDestroyOnLoad(this);
        else DontDestroyOnLoad(gameObject);
    }
}
