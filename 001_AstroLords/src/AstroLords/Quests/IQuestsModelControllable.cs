using Astrolords.Datatypes;

namespace AstroLords.Quests
{
	/// <summary>
	/// Предоставляет методы для управления контроллером квестов
	/// </summary>
	public interface IQuestsModelControllable
	{
		void ChangeQuestState(long questId, QuestStatus status);

		void SetQuestViewed(long questId);

		void AddQuest(QuestModel quest);

		void UpdateQuest(long questId, CommandData data);
	}
}
