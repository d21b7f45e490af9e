/*
 * Finds Lua scripts in the enabled Mod folders, runs them in one shared LuaEnv, and lets scripts
 * save string tables and write to a log. Init must run first: it registers the XluaData store,
 * creates the Lua environment and exposes this object to Lua as the global XluaManager. RunScript
 * resolves a path through FindScript and GetModFolders, sets the global args and executes the
 * file. Failures go both to the in-memory log and to Unity's console. SaveData, LoadData and
 * DeleteKey edit the registered data and copy tables in and out, so callers never hold the stored
 * dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using XLua;

/// <summary>
/// Mod脚本管理：在Mod文件夹中找到Lua脚本并执行（事件LuaEvent），为脚本保存数据、记录日志
/// 脚本中可用的全局变量：XluaManager（本接口，如XluaManager:Log("...")）、args（执行时传入的参数）
/// </summary>
public class XluaManager : LogicModuleBase, IXluaManager
{
    /// <summary>
    /// 本地Mod所在的文件夹（与ModUI相同）
    /// </summary>
    private const string LocalModFolder = "ModsUpload";

    private LuaEnv _luaEnv;
    private XluaData _data;
    /// <summary>
    /// Oldest entries sit at the front, so TrimLog drops them first; each entry is a game-time line
    /// followed by the message.
    /// </summary>
    private readonly Queue<string> _logs = new Queue<string>();
    /// <summary>
    /// Maximum number of entries kept; SetLogLimit keeps it at least 1.
    /// </summary>
    private int _logLimit = 100;

    public bool HasModScript { get; private set; }

    public override void Init()
    {
        base.Init();
        RegisterData(out _data);
        _luaEnv = new LuaEnv();
        _luaEnv.Global.Set<string, IXluaManager>("XluaManager", this);
        // True when at least one enabled Mod folder has a Script subfolder with a .lua file at any
        // depth; it is computed once in Init, so Mods enabled later do not change it.
        HasModScript = GetModFolders().Any(dir => Directory.Exists(Path.Combine(dir, "Script"))
            && Directory.GetFiles(Path.Combine(dir, "Script"), "*.lua", SearchOption.AllDirectories).Length > 0);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _luaEnv?.Dispose();
        _luaEnv = null;
    }

    #region 执行脚本

    /// <summary>
    /// 执行脚本：path为"Mod文件夹名/Script/xxx.lua"，args以全局变量args传给脚本；返回脚本return的值，脚本不存在或出错时为null
    /// </summary>
    public object[] RunScript(string path, string args)
    {
        string file = FindScript(path);
        if (file == null)
        {
            Log("Script not found: " + path);
            Debug.LogError("[XluaManager] 找不到脚本 " + path);
            return null;
        }
        try
        {
            // args is one global shared by every script, so each run overwrites it; null becomes
            // an empty string.
            _luaEnv.Global.Set("args", args ?? "");
            // The Mod-relative path is passed as the chunk name, so Lua error messages name the
            // script by that path.
            return _luaEnv.DoString(File.ReadAllText(file), path);
        }
        catch (Exception e)
        {
            Log(e.Message);
            Debug.LogError("[XluaManager] " + path + " " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// 在启用的Mod中找脚本文件：路径的第一段是Mod文件夹名
    /// </summary>
    private string FindScript(string path)
    {
        // Backslashes are normalized, then the path is split at the first slash only:
        // "MyMod/Script/a.lua" gives "MyMod" and "Script/a.lua". A path with no slash gives one
        // part and finds nothing.
        string[] parts = path.Replace('\\', '/').Split(new[] { '/' }, 2);
        if (parts.Length < 2)
        {
            return null;
        }
        // If two enabled folders have the same name, the first one in GetModFolders order that
        // holds the file wins.
        foreach (string dir in GetModFolders())
        {
            if (Path.GetFileName(dir) == parts[0])
            {
                string file = Path.Combine(dir, parts[1]);
                if (File.Exists(file))
                {
                    return file;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 启用的Mod文件夹：本地Mod与已订阅的创意工坊物品，除去玩家关掉的（事件模板也从这里读取）
    /// </summary>
    public static List<string> GetModFolders()
    {
        var folders = new List<string>();
        if (Directory.Exists(LocalModFolder))
        {
            // Local Mods are added first, as full paths, so FindScript prefers them over workshop
            // items with the same folder name.
            folders.AddRange(Directory.GetDirectories(LocalModFolder).Select(Path.GetFullPath));
        }
        folders.AddRange(MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().CheckAllUGCItemPath());
        List<string> ignore = ResourceManager.GetIgnoreList();
        // Each folder is matched against the ignore list by its last path segment.
        return folders.Where(dir => !ignore.Contains(Path.GetFileName(dir))).ToList();
    }

    #endregion

    #region 脚本数据

    public void SaveData(string id, string key, Dictionary<string, string> table)
    {
        if (!_data.Tables.TryGetValue(id, out Dictionary<string, Dictionary<string, string>> tables))
        {
            tables = new Dictionary<string, Dictionary<string, string>>();
            _data.Tables[id] = tables;
        }
        // Stores a copy, so later changes to the caller's dictionary are not saved; an existing
        // key is replaced.
        tables[key] = new Dictionary<string, string>(table);
    }

    /// <summary>
    /// 读取保存的表，没有则为null
    /// </summary>
    public Dictionary<string, string> LoadData(string id, string key)
    {
        if (_data.Tables.TryGetValue(id, out Dictionary<string, Dictionary<string, string>> tables)
            && tables.TryGetValue(key, out Dictionary<string, string> table))
        {
            // Returns a copy, so the caller's edits do not reach saved data until SaveData is
            // called.
            return new Dictionary<string, string>(table);
        }
        return null;
    }

    public void DeleteKey(string id, string key)
    {
        if (_data.Tables.TryGetValue(id, out Dictionary<string, Dictionary<string, string>> tables))
        {
            tables.Remove(key);
            if (tables.Count == 0)
            {
                // Drops the script id once its last key is removed, so empty entries are not kept
                // in the data.
                _data.Tables.Remove(id);
            }
        }
    }

    #endregion

    #region 日志

    public void Log(string log)
    {
        // The timestamp comes from the game clock, not real time.
        _logs.Enqueue(GameMgr.Get<IGameTimer>().GetNow().ToMomentString() + "\n" + log + "\n");
        TrimLog();
    }

    public void SetLogLimit(int limit)
    {
        _logLimit = Mathf.Max(1, limit);
        TrimLog();
    }

    public string GetLog()
    {
        var result = new StringBuilder();
        foreach (string log in _logs)
        {
            // A newline comes before each entry, so the result starts with a newline when there
            // are entries and is empty when there are none.
            result.Append("\n").Append(log);
        }
        return result.ToString();
    }

    private void TrimLog()
    {
        while (_logs.Count > _logLimit)
        {
            _logs.Dequeue();
        }
    }

    #endregion
}
