/*
 * Scene-level singleton obtained through AppFacade that hosts notification-related internal
 * controllers, currently PirateRaidController, and decides whether notifications may be shown.
 * init registers that controller once, either at once in module mode or on level load, and routes
 * data-binding errors to a server-error alert. OnDisable unhooks the error handler and clears the
 * singleton, so the next access fetches it again.
 */
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.UI
{
	public class UINotificationController : BaseSceneController
	{
		private static UINotificationController _instance = null;
	    private bool _inited = false;
	    
	    public static UINotificationController instance
		{
			get
			{
				if (null == _instance)
				{
                    _instance = AppFacade.getMonoSingleton<UINotificationController>();
				}
				return _instance;
			}
		}

		public void init()
	    {
            // Returns before subscribing when AppFacade.checkOnMonoSingleton(this) is false.
            if (!AppFacade.checkOnMonoSingleton(this))
                return;

	        if (AppGlobalVariables.isUseModuleSystem)
	        {
	            // Useful for cases in Editor, when we need
	            // load some modules outside of game
	            OnLevelWasLoaded(1);
	        }

            DataBindingController.OnError += onDataBindingError;
		}

		protected override void Start()
		{
			// ignore start of BaseSceneController
			// to prevent unregistered BaseController
		}

		public override void OnDisable()
		{
			DataBindingController.OnError -= onDataBindingError;

		    _inited = false;
            _instance = null;
			base.OnDisable();
		}
        
	    /// <summary>
	    /// The _inited guard registers PirateRaidController once; OnDisable clears it, allowing
	    /// registration again.
	    /// </summary>
	    private void OnLevelWasLoaded(int level)
	    {
	        if (_inited)
	            return;
	        
	        _inited = true;
	        
	        InitInternalController<PirateRaidController>();
	    }
	    
	    public bool isAccessOnReceiveNotifications
	    {
	        get
	        {
	            // Module mode always allows notifications; otherwise they are blocked on the login
	            // scene and during battle.
	            return AppGlobalVariables.isUseModuleSystem || (Scene.CurrentScene != "login" && !BattleClient.BattleEntered);
	        }
	    }


	    private void onDataBindingError(ObserverException exception)
		{
			PopUpController.Instance.showAlertWithServerErrorMessage(exception.ToString());
		}		
	}
}
