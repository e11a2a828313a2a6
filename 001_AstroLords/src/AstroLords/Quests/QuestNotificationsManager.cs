using UnityEngine;

namespace AstroLords.Quests
{
    public static class QuestNotificationsManager
    {
    }
}
