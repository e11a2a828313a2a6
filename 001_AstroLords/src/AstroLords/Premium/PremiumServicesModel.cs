/*
 * Keeps the player's premium services in a dictionary by id, each built by PremiumService.Create
 * from server data. InitServices replaces the whole set and AddServices adds a batch; each setter
 * looks a service up by id, changes it only if it is of the right kind, and then notifies. The
 * model registers as its own observer, so every notification also rebuilds the premium buffs of
 * the current player. All queries scan the values linearly, so with several services of one name,
 * the one found depends on the dictionary's enumeration order.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Buffs;
using AstroLords.Observers;
using AstroLords.Player;
using AstroLords.Premium.Controller;

namespace AstroLords.Premium
{
    /// <summary>
    /// The player's premium services by id. A service is active while it has not expired and is
    /// not suspended. Observers hear when services come, go or change; the player's buffs hear it first.
    /// </summary>
    public class PremiumServicesModel : Observable, IPremiumServiceModelControllable, IObserver
    {
        /// <summary>
        /// The int ids of the services are widened to the long keys.
        /// </summary>
        private readonly Dictionary<long, PremiumService> _services = new Dictionary<long, PremiumService>();

        public PremiumServicesModel()
        {
            // Registering itself makes the model's own notifications reach UpdateData and refresh
            // the buffs.
            AddObserver(this);
        }

        void IObserver.UpdateData(IObservable data)
        {
            // This reads PlayerModel.CurrPlayer, so the current player must be set before the
            // model notifies.
            BuffsController.AddAllPremiumServicesBuffs(PlayerModel.CurrPlayer.Id);
        }

        public Dictionary<long, PremiumService> Services
        {
            // This is the live dictionary, not a copy; changes made through it send no
            // notifications.
            get { return _services; }
        }

        /// <summary>Whether the player has a premium given for a promotion that still works.</summary>
        public bool IsPromoPeriod
        {
            get
            {
                foreach (PremiumService service in _services.Values)
                {
                    if (service.IsPromo && service.Active)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void InitServices(ArrayList data)
        {
            // Clearing does not notify by itself; the single notification comes after the new
            // services are in. Null data leaves the model empty and still notifies.
            _services.Clear();
            AddServices(data);
            NotifyObservers();
        }

        public void AddServices(ArrayList data)
        {
            if (data == null)
            {
                return;
            }
            // Each AddService notifies on its own; the batch calls wrap the whole loop.
            StartBatchChange();
            foreach (object serviceData in data)
            {
                // Entries that are not CommandData are skipped without notice.
                var commandData = serviceData as CommandData;
                if (commandData != null)
                {
                    AddService(commandData);
                }
            }
            EndBatchChange();
        }

        /// <summary>Adds the service, replacing one with the same id.</summary>
        public PremiumService AddService(CommandData data)
        {
            PremiumService service = PremiumService.Create(data);
            _services[service.Id] = service;
            NotifyObservers();
            return service;
        }

        public void RemoveService(long id)
        {
            // An unknown id changes nothing and sends no notification.
            if (_services.Remove(id))
            {
                NotifyObservers();
            }
        }

        public PremiumService GetService(long id)
        {
            PremiumService service;
            return _services.TryGetValue(id, out service) ? service : null;
        }

        public void Prolong(long id, string intervalName, long serverTime)
        {
            var service = GetService(id) as DurablePremiumService;
            if (service != null)
            {
                // The service notifies its own observers, and the next line then notifies the
                // model's. An unknown id or a service without an end time is ignored.
                service.Prolong(intervalName, serverTime);
                NotifyObservers();
            }
        }

        public void SetAutoProlong(long id, bool enabled)
        {
            var service = GetService(id) as DurablePremiumService;
            if (service != null)
            {
                service.SetAutoProlong(enabled);
                NotifyObservers();
            }
        }

        public void SetSuspended(long id, bool suspended)
        {
            var service = GetService(id) as DurablePremiumService;
            if (service != null)
            {
                service.SetSuspended(suspended);
                NotifyObservers();
            }
        }

        public void SetSpies(long id, int spies)
        {
            // Only services with spy counts, such as AutoespionageModel, take the call; SetPilots
            // below works the same way for pilots.
            var service = GetService(id) as IAutoespionageControllable;
            if (service != null)
            {
                service.SetSpies(spies);
                NotifyObservers();
            }
        }

        public void SetPilots(long id, int pilots)
        {
            var service = GetService(id) as IAutoexplorationControllable;
            if (service != null)
            {
                service.SetPilots(pilots);
                NotifyObservers();
            }
        }

        /// <summary>All services with the name, in no particular order.</summary>
        public List<PremiumService> GetServices(string name)
        {
            var result = new List<PremiumService>();
            foreach (PremiumService service in _services.Values)
            {
                if (service.Name == name)
                {
                    result.Add(service);
                }
            }
            return result;
        }

        private PremiumService GetFirstService(string name)
        {
            foreach (PremiumService service in _services.Values)
            {
                if (service.Name == name)
                {
                    // With several services of the name, which one comes first is not defined by
                    // the dictionary.
                    return service;
                }
            }
            return null;
        }

        /// <summary>The service with the name that works on the base; null when there is none.</summary>
        public PremiumService GetServiceForBase(string name, long baseId)
        {
            foreach (PremiumService service in _services.Values)
            {
                var baseService = service as BaseRelatedPremiumService;
                // Services whose data had no "baseId" carry -1 and match only baseId -1.
                if (baseService != null && baseService.Name == name && baseService.BaseId == baseId)
                {
                    return baseService;
                }
            }
            return null;
        }

        private PremiumService GetServiceForGeneral(string name, long lordId)
        {
            foreach (PremiumService service in _services.Values)
            {
                var lordService = service as LordRelatedPremiumService;
                if (lordService != null && lordService.Name == name && lordService.LordId == lordId)
                {
                    return lordService;
                }
            }
            return null;
        }

        public bool IsActive(string name)
        {
            foreach (PremiumService service in _services.Values)
            {
                if (service.Name == name && service.Active)
                {
                    // One active service is enough; suspended or expired ones of the same name
                    // don't hide it.
                    return true;
                }
            }
            return false;
        }

        public bool IsActiveOnBase(string name, long baseId)
        {
            PremiumService service = GetServiceForBase(name, baseId);
            // Only the first service found for the base is checked, even if another one for it is
            // active.
            return service != null && service.Active;
        }

        public bool IsSuspendedOnBase(string name, long baseId)
        {
            var service = GetServiceForBase(name, baseId) as DurablePremiumService;
            return service != null && service.IsSuspended;
        }

        public bool IsActiveOnGeneral(string name, long lordId)
        {
            PremiumService service = GetServiceForGeneral(name, lordId);
            return service != null && service.Active;
        }

        public DurablePremiumService GetPremiumAccountService()
        {
            // The result is null both when there is no account and when the first one found is not
            // durable.
            return GetFirstService(PremiumServicesConfig.PremiumAccountName) as DurablePremiumService;
        }

        public DurablePremiumService GetPremiumSubscriptionService()
        {
            return GetFirstService(PremiumServicesConfig.PremiumSubscriptionServiceName) as DurablePremiumService;
        }

        /// <summary>The premium account or, failing that, a subscription that is not suspended.</summary>
        public PremiumService GetPremiumAccountOrSubscriptionService()
        {
            DurablePremiumService account = GetPremiumAccountService();
            if (account != null)
            {
                // The account is returned even when it is suspended or expired; only the
                // subscription is checked, and only for suspension.
                return account;
            }
            DurablePremiumService subscription = GetPremiumSubscriptionService();
            return subscription != null && !subscription.IsSuspended ? subscription : null;
        }
    }
}
