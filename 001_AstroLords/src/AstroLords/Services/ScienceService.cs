/*
 * Keeps the client's copy of the player's science research state and sends research, activation
 * and queue changes to the server. The storage is rebuilt from server data on server-ready, on a
 * reload and after command faults, while science notifications update single sciences in place and
 * advance the current research when it finishes. Each change ends in fireScienceStorageUpdated,
 * which raises the static event and notifies the shared observable, so OnLogin must run before
 * these paths. Queue edits read the current queue as names, change that copy and send the whole
 * list back, and the local queue is replaced only when the server confirms.
 */
using System;
using System.Collections.Generic;
using AstroLords.Buffs;
using AstroLords.Commands;
using AstroLords.Commands.Science;
using AstroLords.Configs;
using static BaseLogic.ProductConfig;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Domain;
using AstroLords.Notifications;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;

namespace AstroLords.Services
{
    public class ScienceService : BaseService<ScienceService>, IScienceSoundSource
    {
        /// <summary>
        /// Raised with no arguments after each storage change, so subscribers re-read Storage
        /// rather than receive the change.
        /// </summary>
        public static event Action OnScienceStorageUpdated;
        /// <summary>
        /// Private backing event exposed to IScienceSoundSource as OnScienceStarted; raised in
        /// onStartStudyScience after the new research has its start time.
        /// </summary>
        event Action OnStartScience;
        event Action IScienceSoundSource.OnScienceStarted
        {
            add { OnStartScience += value; }
            remove { OnStartScience -= value; }
        }
        /// <summary>
        /// Backing event for IScienceSoundSource.OnScienceFinished; raised only when a notification
        /// completes the science currently being researched.
        /// </summary>
        event Action OnScienceFinished;
        event Action IScienceSoundSource.OnScienceFinished
        {
            add { OnScienceFinished += value; }
            remove { OnScienceFinished -= value; }
        }

        /// <summary>
        /// Static and shared by every listener; it is created in OnLogin, so AddObserver,
        /// RemoveObserver and fireScienceStorageUpdated need login to have happened first.
        /// </summary>
        private static Observable _scienceObservable;

        /// <summary>
        /// Null until the first storage data arrives, and replaced as a whole on every load rather
        /// than merged.
        /// </summary>
        private ScienceStorageInfo _storage;

        /// <summary>
        /// True while the science that OortCloudConfig requires for asteroid movement is not yet
        /// studied; PlayerIsInOortCloud is simply its inverse.
        /// </summary>
        private bool _isOwnNube = true;

        public ScienceService()
        {

        }

        public static void AddObserver(IObserver observer)
        {
            _scienceObservable.AddObserver(observer);
        }

        public static void RemoveObserver(IObserver observer)
        {
            _scienceObservable.RemoveObserver(observer);
        }

        public override void OnLogin()
        {
            base.OnLogin();
            _scienceObservable = new Observable();
        }

        /// <summary>
        /// Loads the storage from the "sciences" block of the server-ready data first, then applies
        /// the buffs of all sciences for the current player.
        /// </summary>
        public void OnServerReady(CommandData data)
        {
            onGetScienceStorage(data.GetCommandData("sciences"));
            BuffsController.AddAllScienceBuffs(PlayerModel.CurrPlayer.Id);
        }

        public ScienceStorageInfo Storage
        {
            get { return _storage; }
        }

        /// <summary>
        /// True only while storage exists and some science is being researched.
        /// </summary>
        public bool hasActiveResearch
        {
            get { return _storage != null && _storage.studiedScience != null; }
        }

        public bool isOwnNube
        {
            get { return _isOwnNube; }
        }

        public bool PlayerIsInOortCloud
        {
            get { return !_isOwnNube; }
        }

        /// <summary>
        /// Research points per hour from the player model; SciencePointsPerSecond and
        /// calculateStartTimeForScience divide it by 3600.
        /// </summary>
        public float allSciencesPointValue
        {
            get
            {
                return PlayerModel.CurrPlayer.ResearchPoinsGeneration;
            }
        }

        #region IScienceSoundSource realisation

        public float ResearchPoinsGeneration
        {
            get { return PlayerModel.CurrPlayer.ResearchPoinsGeneration; }
        }

        #endregion

        public double SciencePointsPerSecond
        {
			get
			{
				// Example: 7200 points per hour gives 2 points per second.
				return instance.allSciencesPointValue / 3600d;
			}
        }

        /// <summary>
        /// Sets startTime so that startTime plus the full learning time at the current speed lands
        /// on the projected finish time on the server clock; a null science is ignored.
        /// </summary>
        public void calculateStartTimeForScience(ScienceInfo science)
        {
            if (science == null) return;
            double allSciencePointPerSecValue = (double)allSciencesPointValue / 3600d;

            // Example: 1800 points per hour is 0.5 per second; a level costing 100 with 40 spent
            // needs 60 points, which takes 120 seconds, so 120000 ms are added to the server tick.
            double neededScience = (double)science.currentLevelConfig.skillPoints - science.spentResearchPoints;
            double secondsToFinishResearch = neededScience / allSciencePointPerSecValue;
            // Zero generation divides by zero in double arithmetic, giving infinity, or NaN when
            // nothing is left to learn; both cases count as finishing now.
            if (double.IsNaN(secondsToFinishResearch) || double.IsInfinity(secondsToFinishResearch))
                secondsToFinishResearch = 0;

            long ticksToFinish = (long)TimeSpan.FromSeconds(secondsToFinishResearch).TotalMilliseconds;
            long serverTickToFinish = AppUtils.serverTick + ticksToFinish;

            science.startTime = serverTickToFinish - science.TicksToLearnScienceAtCurrSpeed;
        }

        /// <summary>
        /// Swaps the science with the entry before it and sends the reordered queue; a science at
        /// index 0 or not queued (-1) reports false without any request.
        /// </summary>
        public void SendMoveForwardInQueue(String name, Action<bool> onResponse)
        {
            List<String> queue = GetQueue();
            int ind = GetScience(name).IndInQueue;
            if (ind < 1)
            {
                if (onResponse != null)
                    onResponse(false);
                return;
            }

            String tmp = queue[ind];
            queue[ind] = queue[ind - 1];
            queue[ind - 1] = tmp;

            SendSetQueue(queue, onResponse);
        }

        /// <summary>
        /// Swaps the science with the entry after it; a science not in the queue or already last
        /// reports false without any request.
        /// </summary>
        public void SendMoveBackwardInQueue(String name, Action<bool> onResponse)
        {
            List<String> queue = GetQueue();
            int ind = GetScience(name).IndInQueue;
            if (ind == -1 || ind == queue.Count - 1)
            {
                if (onResponse != null)
                    onResponse(false);
                return;
            }

            String tmp = queue[ind];
            queue[ind] = queue[ind + 1];
            queue[ind + 1] = tmp;

            SendSetQueue(queue, onResponse);
        }

        /// <summary>
        /// Removes the science from the copied queue and sends the shorter list; reports false if
        /// the science is not queued.
        /// </summary>
        public void SendRemoveFromQueue(String name, Action<bool> onResponse)
        {
            List<String> queue = GetQueue();
            int ind = GetScience(name).IndInQueue;
            if (ind == -1)
            {
                if (onResponse != null)
                    onResponse(false);
                return;
            }

            queue.RemoveAt(ind);

            SendSetQueue(queue, onResponse);
        }

        /// <summary>
        /// Appends the science to the end of the queue and sends the list; a science already queued
        /// reports false without any request.
        /// </summary>
        public void SendAddToQueue(String name, Action<bool> onResponse)
        {
            List<String> queue = GetQueue();
            int ind = GetScience(name).IndInQueue;
            if (ind != -1 || ind == ScienceConfig.Instance.maxCountQueue - 1)
            {
                if (onResponse != null)
                    onResponse(false);
                return;
            }

            queue.Add(name);

            SendSetQueue(queue, onResponse);
        }

        #region Обертки для совместимости
        /// <summary>
        /// Builds a new list of names in queue order, so callers can change it without touching the
        /// storage.
        /// </summary>
        private static List<String> GetQueue()
        {
            List<String> res = new List<String>();
            foreach (var science in instance.Storage.studiedQueue)
                res.Add(science.name);

            return res;
        }
		/// <summary>
		/// The overloads without a callback pass null, and every callback call below checks for
		/// null.
		/// </summary>
		public void SendLearnScience(string name)
		{
			SendLearnScience (name, null);
		}

		public void SendSetQueue(List<string> queue)
		{
			SendSetQueue (queue, null);
		}

		public void SendActivateScience(string name)
		{
			SendActivateScience (name, null);
		}

		/// <summary>
		/// On success onStartStudyScience updates the storage, then onResponse gets true; on fault
		/// the error is shown as an alert and onResponse gets false.
		/// </summary>
		public void SendLearnScience(String name, Action<bool> onResponse)
        {
			Command.ExecuteWithUIResponder(new StudyScienceCommand(name)).AddResponderWithCommand<StudyScienceCommand>(onStartStudyScience, onLearnScienceFault).
                AddResponder(new Responder(response => { if (onResponse != null) onResponse(true); },
                exception => { if (onResponse != null) onResponse(false); }));
        }

        /// <summary>
        /// Активировать науку. Доступно только для уже изученных.
        /// </summary>
        /// <param name="name">Ключ науки</param>
        public void SendActivateScience(String name, Action<bool> onResponse)
        {
            // Also passes a fault handler to ExecuteWithUIResponder so that path reports false; a
            // fault routed to onFault resets and reloads the whole storage.
            Command.ExecuteWithUIResponder(new ActivateScienceCommand(name), exception => { if (onResponse != null) onResponse(false); })
                .AddResponderWithCommand<ActivateScienceCommand>(onActivateScience, onFault).
                AddResponder(new Responder(response => { if (onResponse != null) onResponse(true); },
                exception => { if (onResponse != null) onResponse(false); }));
        }

        public void SendSetQueue(List<String> queue, Action<bool> onResponse)
        {
			// On success onSetQueueResponse rebuilds the local queue from the list that was sent;
			// on fault onFault resets and reloads the storage.
			Command.ExecuteWithUIResponder(new UpdateScienceQueueCommand(queue)).
                AddResponderWithCommand<UpdateScienceQueueCommand>(onSetQueueResponse, onFault).
                AddResponder(new Responder(response => { if (onResponse != null) onResponse(true); },
                exception => { if (onResponse != null) onResponse(false); }));
        }

        public void DebugLearnAllSciences(Action<bool> onResponse)
        {
            // Only onResponse hears the outcome; this method does not update the storage.
            Command.ExecuteWithUIResponder(new FakeCompleteScienceLearningCommand()).
                AddResponder(new Responder(response => { if (onResponse != null) onResponse(true); },
                exception => { if (onResponse != null) onResponse(false); }));
        }

        public void SendDebugLearn(String name, Action<bool> onResponse)
        {
            // Asks the server to set the science to its current level plus one within its
            // category, and passes the success flag read from the response to onResponse.
            NetworkCommandsProcessor.SendToServer(NetworkCommandsProcessor.GetSetScienceCommand(ScienceConfig.Instance.GetScienceCategory(name).ToString(), name, GetScience(name).level + 1),
                                                  (responseData, requestData) =>
                                                  {
                                                      if (onResponse != null)
                                                          onResponse(NetworkCommandsProcessor.GetSuccess(responseData));
                                                  });
        }
        #endregion

        #region Подписка и отписка команд

        protected override void registerNotifications()
        {
            base.registerNotifications();
            // Notifications and debug account clears are handled only while registered;
            // unregisterNotifications detaches the same handlers.
            NotificationManager.NotificationReceived += OnNotificcationReceived;
            DebugPanel.OnClearAccount += OnClearAccount;
        }

        protected override void unregisterNotifications()
        {
            base.unregisterNotifications();
            NotificationManager.NotificationReceived -= OnNotificcationReceived;
            DebugPanel.OnClearAccount -= OnClearAccount;
        }
        #endregion

        #region Запрошены сервером
        private void loadScienceStorage()
        {
            // The response goes to onGetScienceStorage, which replaces _storage.
            Command.ExecuteWithUIResponder(new GetScienceStorageCommand()).AddResponder<Response>(onGetScienceStorage);
        }

        /// <summary>
        /// Resets each science's data and empties the current research and the queue, then requests
        /// the full storage again; without storage only the reload happens. It iterates a snapshot
        /// of allSciences.
        /// </summary>
        private void onFault(ServiceException exception)
        {
            if (_storage != null)
            {
                List<ScienceInfo> tmpList = new List<ScienceInfo>();
                tmpList.AddRange(_storage.allSciences);
                foreach (ScienceInfo science in tmpList)
                    science.resetData();
                _storage.studiedScience = null;
                _storage.studiedQueue.Clear();
            }
            loadScienceStorage();
        }

        private void onLearnScienceFault(ServiceException exception)
        {
            // The alert text comes from ServiceException.ToString; the storage is left untouched.
            PopUpController.Instance.showAlertWithMessageKey(exception.ToString());
        }

        /// <summary>
        /// Marks the science as being researched and gives it a start time from current generation,
        /// then notifies listeners before raising the sound event.
        /// </summary>
        private void onStartStudyScience(StudyScienceCommand command)
        {
            _storage.setLearnScience(command.science);
            calculateStartTimeForScience(_storage.studiedScience);
            fireScienceStorageUpdated();

            if (OnStartScience != null)
                OnStartScience();
        }

        private void onActivateScience(ActivateScienceCommand command)
        {
            // Sets both the flag and the state on the science carried by the command, then adds
            // its buff for the current player.
            command.science.isActivated = true;
            command.science.state = ScienceState.ACTIVATED;
			fireScienceStorageUpdated();

            BuffsController.AddScienceBuff(PlayerModel.CurrPlayer.Id, command.science);
        }

        private void onSetQueueResponse(UpdateScienceQueueCommand command)
        {
            // Строим очередь, переданную в команде. Очередь уже валидирована.
            List<ScienceQueueInfo> queue = new List<ScienceQueueInfo>();
            foreach (String name in command.queue)
            {
                ScienceInfo science = GetScience(name);
                // Each queue entry targets the next level of its science.
                queue.Add(new ScienceQueueInfo(science, science.nextLevel));
            }

            _storage.setScienceQueue(queue);

			fireScienceStorageUpdated();
        }
        #endregion

        /// <summary>
        /// Ignores non-science notifications and any that arrive before the storage is loaded;
        /// otherwise it applies the server data to the named science, clears its delay and
        /// re-applies requirements that depend on it.
        /// </summary>
        private void OnNotificcationReceived(Notification notification)
        {
            if (!notification.IsScience)
                return;

            if (_storage == null)
                return;

            ScienceNotification scienceNotification = notification as ScienceNotification;

            ScienceInfo science = _storage.scienceByName(scienceNotification.key);
            science.delay = 0;
            science.ApplyCommandData(scienceNotification.data);
            _storage.applyRequirementsForScience(science);

            // The buff is re-added for any activated science that the notification touches.
            if (science.isActivated)
                BuffsController.AddScienceBuff(PlayerModel.CurrPlayer.Id, science);

            // Если это наука, которая была запрошена, то обрабатываем окончание и переходим к вычислениям следующей
            if (_storage.studiedScience != null && _storage.studiedScience.key.Equals(science.key) && _storage.studiedScience.level == science.level)
            {
                _storage.learnNextScience();

                calculateStartTimeForScience(_storage.studiedScience);

                if (OnScienceFinished != null)
                    OnScienceFinished();
            }

            // Recomputed only when OortCloudConfig exists, since the updated science may be the
            // one that unlocks asteroid movement.
            if (ConfigController.Instance.ConfigExists<OortCloudConfig>())
            {
                OortCloudConfig config = ConfigController.Instance.getConfig<OortCloudConfig>();
                _isOwnNube = !_storage.IsScienceStudied(config.scienceRequirementForAsteroidMovement.name, config.scienceRequirementForAsteroidMovement.level);
            }

            fireScienceStorageUpdated();
        }

        private void onGetScienceStorage(Response response)
        {
            onGetScienceStorage(response.data.GetCommandData("data"));
        }

        private void onGetScienceStorage(CommandData data)
        {
            // A fresh instance is filled from the data, so nothing from the previous storage
            // survives; the start time and Oort cloud flag are set before listeners are notified.
            _storage = Binding.init<ScienceStorageInfo>();
            _storage.ApplyCommandData(data);

            calculateStartTimeForScience(_storage.studiedScience);             
            
            OortCloudConfig config = ConfigController.Instance.getConfig<OortCloudConfig>();
            _isOwnNube = !_storage.IsScienceStudied(config.scienceRequirementForAsteroidMovement.name, config.scienceRequirementForAsteroidMovement.level);
            
            fireScienceStorageUpdated();
        }

        private void OnClearAccount()
        {
            // A cleared account resets and reloads the storage the same way a command fault does.
            onFault(null);
        }

        #region Public helper methods

        /// <summary>
        /// The static helpers read the singleton's Storage, so they need the storage to be loaded.
        /// </summary>
        public static bool IsScienceStudied(string name, int level)
        {
            return instance.Storage.IsScienceStudied(name, level);
        }

        public static bool AreSciencesStudied(IEnumerable<ScienceRequirementsForProduct> sciences)
        {
            // Returns true for an empty set and stops at the first requirement that is not met.
            foreach (var science in sciences)
            {
                if (!IsScienceStudied(science.Name, science.Level))
                    return false;
            }

            return true;
        }

        public static string GetKey(string scienceName)
        {
            // Storage keys are the category name, an underscore and the science name; category
            // Weapons and science Laser give "Weapons_Laser".
            return ScienceConfig.Instance.GetScienceCategory(scienceName).ToString() + '_' + scienceName;
        }

        public static ScienceInfo GetScience(string scienceName)
        {
            return instance.Storage.scienceByName(GetKey(scienceName));
        }

        public static string StudiedScience
        {
            get
            {
                // Empty string when nothing is being researched.
                if (instance.Storage.studiedScience == null)
                    return string.Empty;
                return instance.Storage.studiedScience.name;
            }
        }
        #endregion

		private void fireScienceStorageUpdated()
		{
			// The static event fires first, then the observers.
			if (OnScienceStorageUpdated != null)
				OnScienceStorageUpdated ();
			_scienceObservable.NotifyObservers ();
		}
	}
}
