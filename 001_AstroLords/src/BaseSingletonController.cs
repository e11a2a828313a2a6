/*
 * One shared instance of T, made on first use.
 */
public class BaseSingletonController<T> where T : class, new()
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}
