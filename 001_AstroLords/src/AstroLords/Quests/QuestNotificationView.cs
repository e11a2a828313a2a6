/*
 * Shows one quest as a notification row with an advisor picture, a title and a status icon, and
 * redraws whenever that quest notifies its observers. Show swaps the observed quest and
 * unsubscribes from the previous one first, so the row never listens to two quests at once.
 * OnDisable unsubscribes and forgets the quest.
 */
using UnityEngine;
using AstroLords;
using AstroLords.Observers;

namespace AstroLords.Quests
{
	public class QuestNotificationView : MonoBehaviour, IObserver
	{
		[SerializeField]
		private UISprite _advisor;
		[SerializeField]
		private UILabel _title;
		[SerializeField]
		private UISprite _status;
		
		private QuestModel _quest;

		public void Show(long questId)
		{
			if (_quest != null)
			{
				_quest.RemoveObserver(this);
			}
			
			_quest = QuestsModel.Instance.GetQuestById(questId);
			
			if (_quest != null)
			{
				_quest.AddObserver(this);
			}
			
			UpdateView();
		}
		
		private void OnDisable()
		{
			if (_quest != null)
			{
				_quest.RemoveObserver(this);
				_quest = null;
			}
		}
		
		public void OnClosePressed()
		{
			QuestNotificationsManager.RemoveQuest(_quest.Id, _quest == null ? string.Empty : _quest.Name);
		}
		
		public void OnOpenPressed()
		{
			EventsQuestsView.Show(_quest);
		}
		
		private string GetNotificationType(QuestModel quest)
		{
			// The order of the checks matters: a viewable quest that has not been viewed shows the
			// first icon even if it is already completed.
			if (quest.Viewable && !quest.Viewed)
			{
				return "1icon";
			}
			else if (quest.Status == QuestStatus.Completed)
			{
				return "4icon";
			}
			else
			{
				return "2icon";
			}
		}
		
		public void UpdateData(IObservable data)
		{
			UpdateView();
		}
		
		private void UpdateView()
		{
			 _advisor.spriteName = AtlasManager.GetAdvisorPicName(_quest.ViewConfig.Advisor);
			_title.text = _quest.LocalizedTitle;
			_status.spriteName = GetNotificationType(_quest);
		}
	}
}
