/*
 * Gives each MonoBehaviour type T one shared instance. The first Instance access adopts an
 * existing T in the scene or creates a GameObject named after T, then marks it to survive scene
 * loads. Later accesses return the cached instance until it is destroyed.
 */
using UnityEngine;

namespace IxraTor.Utilities
{
    /// <summary>
    /// Mono单例：找到场景中的实例，没有则创建一个，切换场景时不销毁
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    }
}
