/*
 * Creates one shared T with its parameterless constructor on the first Instance access and returns
 * it on every later access.
 */
namespace IxraTor.Utilities
{
    /// <summary>
    /// 普通单例：第一次访问时创建
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T _instance;

        public static T Instance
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
}
