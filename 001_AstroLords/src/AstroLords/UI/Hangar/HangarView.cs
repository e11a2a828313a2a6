/*
 * Serializable holder of the hangar scene references (panels, cameras, 3D scene, ship position)
 * that also manages which asteroid model is displayed for a base. The last HangarView constructed
 * becomes the static Instance, which HangarView2 uses to show the asteroid when the shown base
 * changes. ShowAsteroidModel keeps the current model when it fits the base type; otherwise it
 * destroys that model and spawns a new one under _asteroidParent.
 */
using System;
using UnityEngine;
using AstroLords.Player;
using AstroLords.UI;
using AstroLords.Services;
using AstroLords.Cards;
using Assets.Scripts.Base;

namespace AstroLords.UI.Hangar
{
    [Serializable]
	public sealed class HangarView
	{
		public GameObject backCover;

		public GameObject popUpWrapper;

		public GameObject mainPanel;

		public Transform shipInstatiatePosition;

		public GameObject ship;

		public Transform scene3d;

		public Camera uiCamera;

		public Camera camera;

		public GameObject[] btnEnhancements;

		public TextAsset[] configTexts;

		public MouseOrbitImproved mouseOrbitImproved;

        [SerializeField]
        private UIPanel _mainPanel;
        [SerializeField]
        private Transform _asteroidParent;

        private BaseAsteroid _shownAsteroid;

        private static HangarView _instance;


	    public static HangarView Instance { get { return _instance; } }
        
	    public static void Init()
	    {
	        if (_instance != null) _instance.init();
	    }

        /// <summary>
        /// Every construction, including the field initializer in HangarController, overwrites the
        /// static instance.
        /// </summary>
        public HangarView()
        {
            _instance = this;
        }
        
        private void init()
	    {
	    }

		/// <summary>
		/// Does nothing when no orbit component is assigned.
		/// </summary>
		public void resetDistance()
		{
			if (null == mouseOrbitImproved)
			{
				return;
			}

			mouseOrbitImproved.resetDistance();
		}

        public void ShowAsteroidModel(long baseId)
        {
            // The existing model stays if CanBeShownFor accepts the base's type; otherwise its
            // GameObject is destroyed before a replacement is created.
            if (_shownAsteroid != null)
            {
                if (_shownAsteroid.CanBeShownFor(BaseView2.ShownPlayer.GetBaseModel(baseId).Type, true))
                {
                    return;
                }
                else
                {
                    UnityEngine.Object.Destroy(_shownAsteroid.gameObject);
                }
            }

            _shownAsteroid = CommonResourceContainer.CreateAsteroidInstance(BaseView2.ShownPlayer.GetBaseModel(baseId).Type, true);
            // Resets the local transform so the new model sits at the parent's origin with unit
            // scale and no rotation.
            _shownAsteroid.transform.parent = _asteroidParent;
            _shownAsteroid.transform.localScale = Vector3.one;
            _shownAsteroid.transform.localPosition = Vector3.zero;
            _shownAsteroid.transform.localRotation = Quaternion.identity;
        }
    }
}
