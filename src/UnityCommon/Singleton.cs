/*
 * Creates one T per type argument on the first Instance() call, then returns that same object on
 * every later call.
 */
namespace UnityCommon
{
    public class Singleton<T> where T : class, new()
    {
        static T s_Instance;

        public static T Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new T();
            }
            return s_Instance;
        }
    }
}
