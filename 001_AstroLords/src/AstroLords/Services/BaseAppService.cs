/*
 * Base class for application services. It offers empty virtual hooks for login, update, dealloc
 * and domain updates, read-only server and shown time from AppGlobalVariables, and two commands
 * run through Command.Execute. A subclass that calls addListeners gets _isDownloadedConfig set
 * once ConfigController reports that configs are downloaded. removeListeners undoes that
 * subscription and should pair with addListeners.
 */
using System;
using AstroLords.Commands;
using Assets.Scripts.AstroLords.Config;
using UnityEngine;

namespace AstroLords.Services
{
    public class BaseAppService
    {
        protected bool _isDownloadedConfig;

        public virtual void Dealloc()
        {
        }

        public virtual void login()
        {
        }

        public virtual void update()
        {
        }

        public virtual AsyncToken SetInteractiveFakeData(string name)
        {
            return AstroLords.Commands.Command.Execute(new SetInteractiveFakeDataCommand(name));
        }

        public virtual void addListeners()
        {
            // Subscribes the virtual handler, so an override of OnDownloadConfigs in a subclass
            // receives the event.
            AppFacade.ConfigController.OnDownloadConfigCompleteEvent += OnDownloadConfigs;
        }

        public virtual void removeListeners()
        {
            AppFacade.ConfigController.OnDownloadConfigCompleteEvent -= OnDownloadConfigs;
        }

        public virtual long serverTick
        {
            get { return AppGlobalVariables.ServerTick; }
        }

        public virtual DateTime serverTime
        {
            get { return AppGlobalVariables.ServerTime; }
        
        }

        public virtual DateTime localTime
        {
            get { return AppGlobalVariables.ShownTime; }
        }

        public virtual AsyncToken clearAccountData()
        {
            return AstroLords.Commands.Command.Execute(new ClearAccountDataCommand());
        }

        public virtual void updateDomainRequest()
        {
            
        }

        ///////////////////////////////////////////////////////////////////////////////////////////////////////
        /// \brief helper methods
        /// 
        protected virtual void OnFail(AstroLords.Services.ServiceException e)
        {
            // The exception's text is passed as a message key, not as literal text.
            AppFacade.PopUpController.showAlertWithMessageKey(e.ToString());
        }

        protected virtual void OnDownloadConfigs()
        {
            _isDownloadedConfig = true;
        }
    }
}
