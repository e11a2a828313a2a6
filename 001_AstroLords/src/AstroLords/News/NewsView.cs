/*
 * Shows news items one at a time in a popup, working on a copy of NewsModel's list taken in
 * OnEnable; items added while it is open appear only after it is reopened. It opens on the first
 * unviewed item, or on the first item when all have been viewed, and reports each shown item as
 * viewed through NewsController. The next and previous buttons step the index, which is clamped to
 * the ends of the list. The replay button plays the shown item's first replay.
 */
using System.Collections.Generic;
using AstroLords.Domain.Diplomacy;
using AstroLords.Services;
using UnityEngine;

namespace AstroLords.News
{
    /// <summary>
    /// The news popup: one piece of news at a time, starting from the first unviewed one; a shown
    /// piece is marked viewed.
    /// </summary>
    public class NewsView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _title;
        [SerializeField]
        private UILabel _text;
        [SerializeField]
        private UILabel _date;
        [SerializeField]
        private UISprite _icon;
        [SerializeField]
        private UITexture _iconTexture;
        [SerializeField]
        private GameObject _replayButton;
        [SerializeField]
        private WaitingArrowWithBlackout _replayWaiting;

        /// <summary>
        /// Never null; stays empty when no NewsModel exists, and then ShowNews does nothing.
        /// </summary>
        private List<NewsItemModel> _news = new List<NewsItemModel>();
        private int _shownInd;

        public static void Show()
        {
            PopUpController.Instance.showPopUp("News/NewsPopup");
        }

        /// <summary>
        /// Leaves the news for the attack window aimed at the given player.
        /// </summary>
        public static void ShowCounterAttack(string username)
        {
            PopUpController.Instance.closePopup();
            SendMissionWithCaptainsPopup.Show(new MissionAttackPopUpInfo(username, DiplomacyService.GetPlayerTypeFromName(username)));
        }

        private void OnEnable()
        {
            // A copy, so later model changes cannot shift the indices that this view uses.
            _news = NewsModel.Instance != null ? new List<NewsItemModel>(NewsModel.Instance.News) : new List<NewsItemModel>();
            int unviewed = _news.FindIndex(n => !n.Viewed);
            ShowNews(unviewed < 0 ? 0 : unviewed);
        }

        private void ShowNews(int ind)
        {
            if (_news.Count == 0)
            {
                return;
            }
            // Clamping makes next on the last item, or previous on the first, show the same item
            // again. With five items, 5 becomes 4 and -1 becomes 0.
            _shownInd = Mathf.Clamp(ind, 0, _news.Count - 1);
            NewsItemModel news = _news[_shownInd];
            if (_title != null)
            {
                _title.text = news.Title;
            }
            if (_text != null)
            {
                _text.text = news.Text;
            }
            if (_date != null)
            {
                _date.text = DateUtils.getDateWithTime(news.Date);
            }
            // The icon keeps its previous picture when the item has no big picture.
            if (_icon != null && news.IcoBig != null)
            {
                news.IcoBig.Show(_icon, _iconTexture);
            }
            if (_replayButton != null)
            {
                // The replay button shows only when a first replay id exists and is non-empty.
                _replayButton.SetActive(news.ReplayIds.Count > 0 && !string.IsNullOrEmpty(news.ReplayIds[0]));
            }
            NewsController.SetNewsItemViewed(news.Id, null);
        }

        public void OnNextPressed()
        {
            ShowNews(_shownInd + 1);
        }

        public void OnPreviousPressed()
        {
            ShowNews(_shownInd - 1);
        }

        public void OnPlayReplayPressed()
        {
            if (_news.Count == 0 || _news[_shownInd].ReplayIds.Count == 0)
            {
                return;
            }
            NewsItemModel news = _news[_shownInd];
            if (_replayWaiting != null)
            {
                _replayWaiting.ShowWaiting();
            }
            // The replay name falls back to empty when the names list is empty, and the waiting
            // arrow is hidden whatever the result.
            global::Battle.BattleRepeatController.Instance.PlayBattleRepeatRequest(news.ReplayIds[0], news.ReplayNames.Count > 0 ? news.ReplayNames[0] : string.Empty, success =>
            {
                if (_replayWaiting != null)
                {
                    _replayWaiting.Hide();
                }
            });
        }

        public void OnClosePressed()
        {
            PopUpController.Instance.closePopup();
        }
    }
}
