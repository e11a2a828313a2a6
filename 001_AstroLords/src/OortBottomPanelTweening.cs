/*
 * On any listed button's click, sets isChecked to true on every UIToggle attached directly to the
 * _toggles object, not on its children.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Обрабатывает выдвижение нижнего меню Оортова поля.
/// </summary>
[System.Obsolete]
public class OortBottomPanelTweening : MonoBehaviour
{
    [SerializeField] private List<UIEventListener> _tweenBtns;
    [SerializeField] private GameObject _toggles;

    
    void Start()
    {
        _tweenBtns.ForEach(tb => tb.onClick += OnTweenBtnClick);
    }


    void OnTweenBtnClick(GameObject sender)
    {
        _toggles.GetComponents<UIToggle>().ForEach(t => t.isChecked = true);
    }
}
