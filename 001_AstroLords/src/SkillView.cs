/*
 * Draws one skill tile and, on click, opens the skill's detail popup with
 * CaptainPopup.Instance.Captain as the lord.
 */
using UnityEngine;
using AstroLords.Domain;
using AstroLords.Tutorial;

public class SkillView : MonoBehaviour
{
	[SerializeField] UILabel _title;
	[SerializeField] UILabel _level;
	[SerializeField] UISprite _ico;
	[SerializeField] GameObject _accessibleParent;
	[SerializeField] GameObject _notAccessibleParent;
	[SerializeField] GameObject _completedParent;
	[SerializeField] GameObject _premiumParent;

    private SkillInfo _skill;

    public void Show(SkillInfo skill)
	{
        _skill = skill;
        // Premium applies only to pilot skills whose tree index maps to a premium ship of the
        // popup's captain.
        bool premium = skill.Category == TreeSkillCategory.PILOT && CaptainPopup.Instance.Captain.IsShipPremiumByInd(_skill.GetConfig().SkillIndInTree);
        _title.text = _skill.GetLocalizedTitle();
        _ico.spriteName = _skill.GetLocalizedPicName(premium);
        _level.text = _skill.Level.ToString();
		bool completed = _skill.Level >= _skill.GetConfig().Levels.Count;
        bool accessible = _skill.AllRequiredSkillsForNextLevelLearned;
        _premiumParent.SetActive(premium);
		// The four state parents are mutually exclusive: premium takes priority, then completed,
		// then accessible or not accessible. For example, a skill with 3 configured levels at
		// Level 3 shows as completed. At Level 2 it shows as accessible only if the skills
		// required for its next level are learned.
		_completedParent.SetActive(!premium && completed);
        _notAccessibleParent.SetActive(!premium && !completed && !accessible);
        _accessibleParent.SetActive(!premium && !completed && accessible);
        TutorialControl control = GetComponent<TutorialControl>();
        if (control != null)
        {
            control.Name = skill.Name;
        }
    }

	public void OnClick()
	{
		_skill.lord = CaptainPopup.Instance.Captain;
		SkillInfoView.Show(_skill, CaptainPopup.Instance.Captain);
	}
}
