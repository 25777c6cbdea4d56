/// <summary>
/// Lazily creates one shared T on the first read of Inst, using double-checked locking on a private
/// lock object; Destroy only drops the reference, so the next Inst read builds a fresh instance.
/// </summary>
public class ISingleton<T> where T : class, new()
{
    private static object _syncobj = new object();

    private static volatile T _instance = null;

    public static T Inst
    {
        get
        {
            if (_instance == null)
            {
                CreateInstance();
            }

            return _instance;
        }
    }

    public static void Destroy()
    {
        if (_instance != null)
        {
            _instance = null;
        }
    }

    private static void CreateInstance()
    {
        lock (_syncobj)
        {
            if (_instance == null)
            {
                _instance = new T();
            }
        }
    }
}
