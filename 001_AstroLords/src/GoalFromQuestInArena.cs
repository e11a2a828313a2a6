/*
 * Shows a quest goal's text in an arena label, activating the object whenever a goal is set.
 */
using AstroLords.Player;
using AstroLords.Quests;
using AstroLords.Services;
using UnityEngine;

public class GoalFromQuestInArena : MonoBehaviour
{
    [SerializeField]
    UILabel _goalInfo;

    public void SetGoal(string goalInfo)
    {
        gameObject.SetActive(true);

        _goalInfo.text = goalInfo;
    }
}
