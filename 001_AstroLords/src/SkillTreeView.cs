/*
 * Fills one skill-tree panel: it shows the spent points, sizes a pool of SkillView items to the
 * tree's skills, binds each item in order, then lays out the grid.
 */
using UnityEngine;
using AstroLords.Domain;
using System.Collections.Generic;

public class SkillTreeView : MonoBehaviour
{
	[SerializeField] UILabel _spentSkills;
    [SerializeField] SkillView _skillViewPrefab;
	[SerializeField] UIGrid _skillsGrid;

    private LordInfo _lord;
    private TreeSkillInfo _skillsTree;
    private TreeSkillCategory _category;
    private List<SkillView> _skillViews = new List<SkillView>();

	public void Show(LordInfo lord, TreeSkillInfo skillsTree, TreeSkillCategory category)
    {
        _lord = lord;
        _skillsTree = skillsTree;
        _category = category;

        if (_spentSkills != null)
        {
            _spentSkills.text = skillsTree.SpentSkillPoints.ToString();
        }

        // The template is kept hidden so that only the pooled copies appear.
        _skillViewPrefab.gameObject.SetActive(false);

        AppUtils.AdjustViewsCount(_skillViews, _skillsGrid.gameObject, _skillViewPrefab, skillsTree.skills.Count);

        // The loop indexes _skillViews up to skills.Count, so AdjustViewsCount must leave at least
        // that many views.
        for (int i = 0; i < skillsTree.skills.Count; i++)
        {
            skillsTree.skills[i].lord = lord;
            _skillViews[i].Show(skillsTree.skills[i]);
            _skillViews[i].transform.localScale = Vector3.one * 0.9f;
        }

        _skillsGrid.Reposition();
    }
}
