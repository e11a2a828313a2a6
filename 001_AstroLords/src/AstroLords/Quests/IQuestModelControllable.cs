using Astrolords.Datatypes;

namespace AstroLords.Quests
{
	/// <summary>
	/// Предоставляет методы для управления моделью отдельного квеста
	/// </summary>
	public interface IQuestModelControllable
	{
		void ChangeStatus(QuestStatus status);

		void SetViewed();

		void ApplyCommandData(CommandData questData);
	}
}
