/*
 * Holds a single GlobalSetting instance that is filled from GlobalData.json on first access. It is
 * written back only when SaveData is called, never automatically.
 */
using System;
using System.IO;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 全局设置（不随存档）：第一次取用时从persistentDataPath读入，SaveData写回
/// </summary>
public class GlobalDataManager : MonoSingleton<GlobalDataManager>
{
    private const string FileName = "GlobalData.json";

    /// <summary>
    /// 全局设置数据
    /// </summary>
    [Serializable]
    public class GlobalSetting
    {
        /// <summary>
        /// 语言（Localization.Languages中的一个）
        /// </summary>
        public string language;
    }

    private GlobalSetting _globalData;

    public GlobalSetting GlobalData
    {
        get
        {
            if (_globalData == null)
            {
                LoadData();
            }
            return _globalData;
        }
    }

    private static string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, FileName); }
    }

    private void LoadData()
    {
        if (File.Exists(FilePath))
        {
            try
            {
                _globalData = JsonUtil.Deserialize<GlobalSetting>(File.ReadAllText(FilePath));
            }
            catch (Exception e)
            {
                Debug.LogWarning("[GlobalDataManager] " + FileName + " can't be read: " + e.Message);
            }
        }
        // A missing file, a read or parse error, or a null result all fall back to default
        // settings, so GlobalData never returns null.
        if (_globalData == null)
        {
            _globalData = new GlobalSetting();
        }
    }

    public void SaveData()
    {
        // Going through GlobalData loads the file first if nothing was read yet, so an early save
        // writes back what was on disk rather than bare defaults.
        File.WriteAllText(FilePath, JsonUtil.Serialize(GlobalData, true));
    }
}
