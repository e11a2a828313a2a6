/*
 * Popup that is shown without data: it inits each time it is shown and deallocates each time it
 * is hidden, so that what it observes is observed only while it is open.
 */
public class PopupNoParameters : BaseBehaviour
{
    public override void OnEnable()
    {
        base.OnEnable();
        if (!isInited)
        {
            Init();
        }
    }

    public override void OnDisable()
    {
        if (isInited)
        {
            Dealloc();
        }
        base.OnDisable();
    }
}
