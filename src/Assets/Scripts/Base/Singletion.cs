/// <summary>
/// 普通类单例
/// </summary>
public class Singletion<T> where T : class, new()
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first access with T's parameterless constructor; later calls return
                // the same object.
                instance = new T();
            }
            return instance;
        }
    }
}
