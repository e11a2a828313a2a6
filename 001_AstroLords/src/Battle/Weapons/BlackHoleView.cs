/*
 * Shows black holes, starbase portals and quest destination markers as timed battle constructions.
 * The static factories take a pooled view from BattleResourceContainer, run InitBlackHole to set
 * team, pose, lifetime and particle size, then register the view with the construction manager for
 * updates. Particle start sizes are recorded once in Awake so each re-init scales from them.
 * Static events report creation, destruction and a repeating active pulse, and a static list
 * gathers quest markers between calls to ResetQuestDestinations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.AstroLords.Config;
using AstroLords.Tutorial;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Battle.Weapons
{
    public class BlackHoleView : DurableConstructionView
    {
        /// <summary>
        /// Radius at which particles keep their recorded start size; InitBlackHole scales relative
        /// to it.
        /// </summary>
        [SerializeField]
        private float _defaultRadius = 300.0f;
        private int _radius;

        private ParticleSystem[] _particles;

        /// <summary>
        /// Filled in Awake in the same order as _particles, so a reused pooled view scales from the
        /// original sizes rather than from the last radius.
        /// </summary>
        private float[] _particlesStartScales;
     
        public AppGlobalConstants.UserTeam Team { get; private set; }

        public Transform PortalStart;
        public Transform PortalEnd;

        public static event Action OnBlackHoleCreated;
        public static event Action OnBlackHoleDestroyed;
        public static event Action OnBlackHoleActive;

        [SerializeField]
        private EffectColorTweener _colorTweener;

        /// <summary>
        /// Null until ResetQuestDestinations runs; CreateDestinationMarker appends to it.
        /// </summary>
        private static List<BlackHoleView> _questMarkerViews;

        protected virtual void Awake()
        {
            _particles = transform.GetComponentsInChildren<ParticleSystem>();
            _particlesStartScales = new float[_particles.Length];
            int i = 0;
            foreach (var particleSystem in _particles)
            {
                _particlesStartScales[i] = particleSystem.startSize;
                ++i;
            }
        }

        /// <summary>
        /// Team is set before the base init, which ends in Init and starts the pulse coroutine.
        /// </summary>
        protected void InitBlackHole(long id, Vector3 pos, int radius, long endTime, AppGlobalConstants.UserTeam team)
        {
            Team = team;
            InitDurableConstructionView(id, pos, Vector3.right, endTime);
            // Replaces the orientation Init gave, which uses world forward as up, with one facing
            // +x and using world up.
            transform.LookAt(transform.position + new Vector3(1.0f, 0.0f, 0.0f), Vector3.up);
            _radius = radius;
            int i = 0;
            foreach (var particleSystem in _particles)
            {
                // Drops particles left from an earlier use of this pooled object.
                particleSystem.Clear();
                // Example: recorded size 2, radius 150 and default 300 give 2 * 150 / 300 = 1.
                particleSystem.startSize = _particlesStartScales[i] * _radius / _defaultRadius;
                ++i;
            }
			// The serialized tweener is optional; without it no team color is applied here.
			if (_colorTweener != null)
			{
			    _colorTweener.SetColor(AppGlobalConstants.GetTeamColor(Team));
			}
        }

        protected override void UpdateConstruction(long battleTime)
        {
            base.UpdateConstruction(battleTime);
        }

        public static void Create(long id, Vector3 pos, int radius, long endTime, bool isBlackHole,
                                  AppGlobalConstants.UserTeam team)
        {
            BlackHoleView view;
            if (isBlackHole)
            {
                view = BattleResourceContainer.Instance.GetConstructionBlackHoleGameObject();
            }
            else
            {
                view = BattleResourceContainer.Instance.CreateStarbasePortalGameObject();
            }
            view.InitBlackHole(id, pos, radius, endTime, team);
            BattleInstance.Instance.constructionManager.AddConstruction(view);
            if (OnBlackHoleCreated != null)
            {
                OnBlackHoleCreated();
            }
        }

        public static IEnumerable<BlackHoleView> QuestMarkers
        {
            get { return _questMarkerViews; }
        }

        public static void ResetQuestDestinations()
        {
            _questMarkerViews = new List<BlackHoleView>();
        }

        public static void CreateDestinationMarker(Vector3 pos, AppGlobalConstants.UserTeam team)
        {
            // Every marker uses the configured radius and long.MaxValue as end time, so the
            // durable check battleTime > endTime never fires for it.
            int questPortalRadius = ConfigGeneralVisualization.Instance.QuestPortalRadius;

            BlackHoleView view = BattleResourceContainer.Instance.CreateDestinationMarker();
            view.InitBlackHole(GetNextIdOnClient(), pos, questPortalRadius, long.MaxValue, team);
            BattleInstance.Instance.constructionManager.AddConstruction(view);

            Color questColor = AppGlobalConstants.GetTeamColor(team);
            view.SetColor(questColor);

            TutorialShipArrowShowableControl tutorialShipArrowShowableControl
                = view.GetComponentInChildren<TutorialShipArrowShowableControl>();
            // The name takes the count before the add, so the first marker is QUEST_PORTAL_0. The
            // list must already exist, so ResetQuestDestinations has to run first.
            tutorialShipArrowShowableControl.SetShowableName("QUEST_PORTAL_" + _questMarkerViews.Count);
            _questMarkerViews.Add(view);
        }

        protected override void Init(long id, Vector3 pos, Vector3 dir)
        {
            base.Init(id, pos, dir);
            if (OnBlackHoleCreated != null) OnBlackHoleCreated();
            // This flag keeps the pulse loop alive; Destroy clears it.
            blackHoleIsActive = true;
            StartCoroutine(onCoroutine());
        }

        private bool blackHoleIsActive = false;

        /// <summary>
        /// Looks up the tweener on this object rather than using the serialized field, and only
        /// logs when none is found.
        /// </summary>
        private void SetColor(Color color)
        {
            var colorTweener = GetComponent<EffectColorTweener>();
            if (colorTweener == null)
            {
                Debug.LogError(gameObject.name + " can't perform SetColor");
            }
            else
            {
                colorTweener.SetColor(color);
            }
        }

        /// <summary>
        /// Raises OnBlackHoleActive at once, then every 10 seconds of scaled time while the flag
        /// stays set.
        /// </summary>
        IEnumerator onCoroutine(){  
            while (blackHoleIsActive)
            {
                if (OnBlackHoleActive != null)
                    OnBlackHoleActive();
                yield return new WaitForSeconds(10);
            }
        } 
        
        public override void Destroy()
        {
            // Clearing the flag lets the loop exit at its next wake-up.
            blackHoleIsActive = false;
            StopCoroutine("onCoroutine");
            base.Destroy();

            // Raised after the base has returned the view to the pool.
            if (OnBlackHoleDestroyed != null)
            {
                OnBlackHoleDestroyed();
            }
        }

        
    }
}
