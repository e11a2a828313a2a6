/*
 * One row of the improvements list for a lord's skill or a learned science: its picture and its
 * title with the level.
 */
using AstroLords.Domain;
using UnityEngine;

public class SkillSlot : MonoBehaviour
{
    [SerializeField] private UISprite _sprite;
    [SerializeField] private UILabel _titleLabel;

    public void Init(SkillInfo skill)
    {
        Show(skill.GetLocalizedPicName(false), skill.GetLocalizedTitle() + " " + skill.Level);
    }

    public void Init(ScienceInfo science)
    {
        Show(science.getLocalizedPictureName, science.GetLocalizedTitleWithLevel());
    }

    private void Show(string spriteName, string title)
    {
        if (_sprite != null)
        {
            _sprite.spriteName = spriteName;
        }
        if (_titleLabel != null)
        {
            _titleLabel.text = title;
        }
    }
}
