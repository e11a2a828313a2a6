/*
 * Holds the battle and arena GUI roots for FightView through a static Instance, which is cleared
 * on destroy. When loaded in the editor without playing, both roots are hidden.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FightGUIView : MonoBehaviour
{
    public GameObject _battleGUIParent;

    public GameObject _arenaGUIParent;


    #region singletone

    public static FightGUIView Instance { get; private set; }

    #endregion


    #region unity events

    private void Awake()
    {
        Instance = this;
        
        if (!Application.isPlaying)
        {
            _battleGUIParent.SetActive(false);
            _arenaGUIParent.SetActive(false);
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }

    #endregion


}
