/*
 * Rebuilds a table of stat categories from inactive template prefabs, with one row per buff in
 * each category, then repositions the table.
 */
using System.Collections.Generic;
using AstroLords.Domain;
using UnityEngine;

public class StarBaseStatList : MonoBehaviour
{
    [SerializeField] StarBaseStatItem _itemPrefab;
    [SerializeField] GameObject _statisticCategoryPrefab;

    private List<GameObject> _statisticCategoryItems = new List<GameObject>();

    void Start()
    {
        // The prefabs serve as hidden templates, so every clone is activated after AddChild.
        _statisticCategoryPrefab.SetActive(false);
        _itemPrefab.gameObject.SetActive(false);
    }

    public void SetItemsInStatistics(List<StatInfo> statisticCategories)
    {
        // Only category objects are tracked. Buff rows are their children and go with them when
        // they are destroyed.
        foreach (GameObject item in _statisticCategoryItems)
        {
            item.SetActive(false);
            Destroy(item);
        }
        _statisticCategoryItems.Clear();

        foreach (StatInfo info in statisticCategories)
        {
            var categoryItem = NGUITools.AddChild(this.gameObject, _statisticCategoryPrefab);
            categoryItem.SetActive(true);

            var statisticCategoryItemUI = categoryItem.GetComponent<StarBaseStatisticsCategoryItemUI>();
            // The title key comes from the category config name, so the name attack gives
            // statistics_attack_title.
            statisticCategoryItemUI.Title.text = AstroLordsLocalization.getValue(string.Format("statistics_{0}_title", info.config.name));
            
            foreach (StatBuffInfo eachBuff in info.buffs)
            {
                var item = NGUITools.AddChild(statisticCategoryItemUI.Table.gameObject, _itemPrefab.gameObject);
                item.SetActive(true);

                StarBaseStatItem starBaseStatItem = item.GetComponent<StarBaseStatItem>();

                starBaseStatItem.SetItemInStarBaseStatistic(info, eachBuff);
            }
            _statisticCategoryItems.Add(categoryItem);
        }
        // Reposition runs once, after all rows exist, so the table lays them out together.
        this.gameObject.GetComponent<ExtendedUITable>().Reposition();
    }
}
