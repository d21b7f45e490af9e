/*
 * Loads and instantiates assets from Resources, logging a warning for any path that is not found.
 * It also reads and writes a JSON list of ignored mod names in Application.persistentDataPath
 * through JsonUtil.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace IxraTor.Core
{
    /// <summary>
    /// 资源管理：从Resources加载资源，实例化预制体，记录被忽略的Mod
    /// </summary>
    public class ResourceManager : IxraTor.Utilities.Singleton<ResourceManager>
    {
        private const string IgnoreListFile = "IgnoreMods.json";

        public T Load<T>(string path, bool logMissing = true) where T : Object
        {
            T asset = Resources.Load<T>(path);
            // A missing asset returns null; the warning can be turned off with logMissing.
            if (asset == null && logMissing)
            {
                Debug.LogWarning("[ResourceManager] Missing resource " + path);
            }
            return asset;
        }

        public GameObject Instantiate(string path, Transform parent)
        {
            // A missing prefab passes null to Object.Instantiate, which throws.
            return Object.Instantiate(Load<GameObject>(path), parent);
        }

        public GameObject Instantiate(string path)
        {
            return Instantiate(path, null);
        }

        /// <summary>
        /// 玩家关掉的Mod列表
        /// </summary>
        public static List<string> GetIgnoreList()
        {
            string file = Path.Combine(Application.persistentDataPath, IgnoreListFile);
            // No file yet means an empty list.
            return File.Exists(file) ? JsonUtil.Deserialize<List<string>>(File.ReadAllText(file)) : new List<string>();
        }

        public static void SaveIgnoreList(List<string> list)
        {
            // Overwrites the whole file with indented JSON.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, IgnoreListFile), JsonUtil.Serialize(list, true));
        }
    }
}
