/*
 * A row of tabs of which one is selected; clicking a tab selects it.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITabControl : MonoBehaviour
{
    [SerializeField] private List<UITab> _tabs = new List<UITab>();

    private void Awake()
    {
        foreach (UITab tab in _tabs)
        {
            if (tab != null)
            {
                tab.onClick += OnTabClick;
            }
        }
    }

    public void SetActiveTab(int index)
    {
        for (int i = 0; i < _tabs.Count; i++)
        {
            if (_tabs[i] != null)
            {
                _tabs[i].SetActive(i == index);
            }
        }
    }

    private void OnTabClick(UITab tab)
    {
        SetActiveTab(_tabs.IndexOf(tab));
    }
}
