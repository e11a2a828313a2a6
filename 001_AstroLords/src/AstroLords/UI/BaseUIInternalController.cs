/*
 * Internal controller of UINotificationController: it registers its notifications when it is
 * inited and unregisters them when it is deallocated.
 */
namespace AstroLords.UI
{
    public class BaseUIInternalController : BaseInternalController<UINotificationController>
    {
        public override void Init()
        {
            base.Init();
            registerNotifications();
        }

        public override void Dealloc()
        {
            unregisterNotifications();
            base.Dealloc();
        }

        protected virtual void registerNotifications()
        {
        }

        protected virtual void unregisterNotifications()
        {
        }
    }
}
