/*
 * Data is a singleton that owns the tables, the save data and the game flow. Save data lives in
 * one dictionary keyed by type name and data name. Get creates an entry on first use, and _loaded
 * records which entries came from a save or survive a map change, so IsLoaded can tell a module to
 * restore rather than start fresh. A new game clears everything and then starts the modules.
 * Loading a save deserializes a SaveFile, replaces the dictionary, marks all its keys as loaded
 * and starts the same way. Saves are JSON files in the persistent data folder named
 * "map_day/team/version/time" with an optional tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using Newtonsoft.Json;
using UnityEngine;

namespace App.Common
{
    /// <summary>
    /// 游戏数据：表格、存档数据、地图与游戏流程（新游戏、存档、读档、回到标题）
    /// </summary>
    public class Data : MonoSingleton<Data>
    {
        /// <summary>
        /// The quick-save and auto-save tags differ only in case. The name comparisons below are
        /// case-sensitive, so FastLoad finds only the lowercase one.
        /// </summary>
        private const string QuickSaveTag = "auto";
        private const string AutoSaveTag = "Auto";

        /// <summary>
        /// TypeNameHandling.Auto writes the concrete type of each value held as GameDataBase, so
        /// entries deserialize back to their own subclasses. ReferenceLoopHandling.Ignore drops
        /// references that lead back to an object already being written.
        /// </summary>
        private static readonly JsonSerializerSettings SaveSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Formatting = Formatting.Indented
        };

        /// <summary>
        /// 一个存档文件的内容
        /// </summary>
        private class SaveFile
        {
            public string Version;
            public int CurrentMap;
            public float AllDistance;
            public int StartTrigger;
            public Dictionary<string, GameDataBase> Datas = new Dictionary<string, GameDataBase>();
        }

        private TableAgent _tableAgent;
        /// <summary>
        /// Keys have the form "TypeName/name", built by Key.
        /// </summary>
        private Dictionary<string, GameDataBase> _datas = new Dictionary<string, GameDataBase>();
        private readonly HashSet<string> _loaded = new HashSet<string>();

        #region 表格

        /// <summary>
        /// The tables are read on first use, and SetTableAgent can replace them later.
        /// </summary>
        public TableAgent TableAgent
        {
            get
            {
                if (_tableAgent == null)
                {
                    SetTableAgent();
                }
                return _tableAgent;
            }
        }

        /// <summary>
        /// （重新）读取表格
        /// </summary>
        public void SetTableAgent()
        {
            // A new agent starts with an empty cache, so every table is read again on its next
            // use.
            _tableAgent = new TableAgent();
        }

        /// <summary>
        /// 本地化：有该词条时返回true
        /// </summary>
        public bool Translate(string key, out string value)
        {
            value = Singleton<Localization>.Instance.GetText(key);
            // A missing entry and an empty one both count as no translation.
            return !string.IsNullOrEmpty(value);
        }

        #endregion

        #region 存档数据

        private static string Key<T>(string name)
        {
            // The type's simple name, not its full name, forms the key, e.g. Get<NowData>("x")
            // uses "NowData/x".
            return typeof(T).Name + "/" + name;
        }

        /// <summary>
        /// 取存档数据，没有则新建
        /// </summary>
        public T Get<T>(string name = DataName.Default) where T : GameDataBase, new()
        {
            string key = Key<T>(name);
            // A missing entry is created and stored, so later calls return the same instance and
            // it is written to the next save.
            if (!_datas.TryGetValue(key, out GameDataBase data))
            {
                data = new T();
                _datas[key] = data;
            }
            return (T)data;
        }

        /// <summary>
        /// 该数据是否读自存档
        /// </summary>
        public bool IsLoaded<T>(string name)
        {
            return _loaded.Contains(Key<T>(name));
        }

        /// <summary>
        /// 清空所有存档数据
        /// </summary>
        public void ClearAll()
        {
            GameMgr.StopGame();
            // A new dictionary is assigned rather than the old one cleared. CurrentMap, ModMapPath
            // and the screen fields are left as they are.
            _datas = new Dictionary<string, GameDataBase>();
            _loaded.Clear();
            AllDistance = 0;
            StartTrigger = 0;
        }

        #endregion

        #region 地图

        /// <summary>
        /// 当前地图
        /// </summary>
        public int CurrentMap { get; set; }

        /// <summary>
        /// Mod地图文件（LoadLevel的mod参数为-1时使用）
        /// </summary>
        public string ModMapPath { get; set; }

        /// <summary>
        /// 总行驶距离
        /// </summary>
        public float AllDistance;

        /// <summary>
        /// 开局所在的触发点
        /// </summary>
        public int StartTrigger;

        /// <summary>
        /// 车辆动画模式
        /// </summary>
        public bool AniMode;

        /// <summary>
        /// 地图界面锁定
        /// </summary>
        public bool _lock;

        /// <summary>
        /// 当前画面
        /// </summary>
        public int _nowScreen;

        public bool IsModMap { get; private set; }

        /// <summary>
        /// 选择要开始的地图
        /// </summary>
        public void LoadLevel(int map, int mod = 0)
        {
            CurrentMap = map;
            // Only mod -1 marks a mod map. Any other value also clears ModMapPath, so a path set
            // earlier is kept only for a mod map.
            IsModMap = mod == -1;
            if (!IsModMap)
            {
                ModMapPath = null;
            }
        }

        public SomethingData GetSomethingData()
        {
            return Get<SomethingData>();
        }

        public NowData GetNowData()
        {
            return Get<NowData>();
        }

        public void setCurrentRegion(Region region)
        {
            GetNowData().NowRegion = region;
        }

        /// <summary>
        /// 当前地图是否有地牢（地图附加数据Dungeon）
        /// </summary>
        public bool HasDungeon()
        {
            // When the game is not running, the result is false and the map system is not queried.
            return GameMgr.Enable && GameMgr.Get<IMapSystem>().GetCurrentMap().addtionalData.ContainsKey("Dungeon");
        }

        /// <summary>
        /// 当前地图是否为主角模式地图（地图附加数据MainChara）
        /// </summary>
        public bool CheckMainCharaMap()
        {
            return GameMgr.Enable && GameMgr.Get<IMapSystem>().GetCurrentMap().addtionalData.ContainsKey("MainChara");
        }

        /// <summary>
        /// 切换到地图画面
        /// </summary>
        public void CameraView()
        {
            _nowScreen = 4;
        }

        /// <summary>
        /// 去另一张地图：从配对的传送城市出发，各模块用当前数据重新开始
        /// </summary>
        public void ChangeMap(int targetMap, int pairUniqueLable)
        {
            CurrentMap = targetMap;
            StartTrigger = 0;
            // Every current entry is marked as loaded, so modules that start next keep their data
            // instead of initializing it again.
            _loaded.UnionWith(_datas.Keys);
            // GameMgr is started directly, not through StartGame, so windows stay open, IsStart
            // stays false and no GameControlModule is started.
            GameMgr.StartGame();
            foreach (MapTrigger trigger in GameMgr.Get<IMapSystem>().GetCurrentMap().TriggerList)
            {
                // A city trigger qualifies when its transfer module on the target map has the same
                // pair label. If several qualify, the last one sets the start point and position.
                // If none does, StartTrigger stays 0.
                if (trigger.TriggerController is TriggerCity city && GameMgr.Get<ICityManager>().TryGetCityModule(city.CityId, targetMap, out MapTransferModule module)
                    && module.pairUniqueLable == pairUniqueLable)
                {
                    StartTrigger = trigger.Id;
                    GameMgr.Get<IMapSystem>().MainRunner.Position = trigger.Collide.Position;
                }
            }
        }

        #endregion

        #region DLC与Mod

        public bool hasDLC { get; private set; }

        /// <summary>
        /// 向平台询问是否拥有DLC
        /// </summary>
        public void CheckDLC()
        {
            hasDLC = MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().HasDLC();
        }

        /// <summary>
        /// 读入订阅的创意工坊物品后继续
        /// </summary>
        public void PreLoadAllUGCItem(Action onLoaded)
        {
            // The workshop item paths are checked first and the tables are reread afterwards, so
            // the new tables can include the items. The callback runs right away.
            MonoSingleton<PlatformAPIManager>.Instance.GetPlatformAPI().CheckAllUGCItemPath();
            SetTableAgent();
            onLoaded?.Invoke();
        }

        #endregion

        #region 游戏流程

        private bool _starting;

        /// <summary>
        /// 游戏是否正在开始（创建模块、打开开局界面）：此时进入所在城市不弹抵达提示，城市居民也不表现
        /// </summary>
        public bool IsStart()
        {
            return _starting;
        }

        /// <summary>
        /// 开始新游戏：清空数据，创建所有逻辑模块
        /// </summary>
        public void InitGameAll()
        {
            ClearAll();
            StartGame();
        }

        private void StartGame()
        {
            // The flag is set for the whole start and cleared in finally, so it is false again
            // even when a module throws.
            _starting = true;
            try
            {
                MonoSingleton<UIManager>.Instance.CloseAll();
                GameMgr.StartGame();
                new GameControlModule().Start();
            }
            finally
            {
                _starting = false;
            }
        }

        /// <summary>
        /// 回到标题界面
        /// </summary>
        public void BackToMainmenu()
        {
            ClearAll();
            MonoSingleton<UIManager>.Instance.CloseAll();
            new Titlemodule().Start();
        }

        #endregion

        #region 存档

        public string CurrentVersion
        {
            get
            {
                // The version resource is loaded on every access. A missing resource gives an
                // empty string.
                TextAsset version = Resources.Load<TextAsset>("Version");
                return version != null ? version.text.Trim() : "";
            }
        }

        public string LastVersion => TableAgent.GetString("Base", "LastVersion", "Value");

        /// <summary>
        /// 存档文件名（不含地图与扩展名）：天A小时_队员B..._版本_时间（天数如时钟所示，从1起）
        /// </summary>
        public string GetFileName()
        {
            // Example: Days 0, Hours 14 and team members with ImageId 12 and 7 give
            // "1A14_12B7B_<version>_<local time>".
            GameDateTime now = GameMgr.Get<IGameTimer>().GetNow();
            string team = string.Concat(Get<PeopleData>().NowPeople.Select(p => p.ImageId + "B"));
            return $"{now.Days + 1}A{now.Hours}_{team}_{CurrentVersion}_{DateTime.Now:yyyyMMddHHmmss}";
        }

        public List<FileInfo> Files()
        {
            // Only .json files directly in the data folder are listed.
            return new DirectoryInfo(Application.persistentDataPath).GetFiles("*.json").ToList();
        }

        /// <summary>
        /// 新的在前
        /// </summary>
        public List<FileInfo> SortFiles(List<FileInfo> files)
        {
            // The newest write comes first, so index 0 is the latest save.
            return files.OrderByDescending(f => f.LastWriteTime).ToList();
        }

        public void DeleteFile(string fileName)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            // A missing file is skipped silently.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void SaveToFile(string fileName)
        {
            var save = new SaveFile
            {
                Version = CurrentVersion,
                CurrentMap = CurrentMap,
                AllDistance = AllDistance,
                StartTrigger = StartTrigger,
                Datas = _datas
            };
            // The live dictionary is serialized as it is, including entries that Get created but
            // nobody changed.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), JsonConvert.SerializeObject(save, SaveSettings));
        }

        /// <summary>
        /// 读档：用存档中的数据开始游戏
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            // The file is read and parsed before ClearAll, so a missing or broken file throws
            // while the current game is still intact.
            var save = JsonConvert.DeserializeObject<SaveFile>(File.ReadAllText(Path.Combine(Application.persistentDataPath, fileName)), SaveSettings);
            ClearAll();
            CurrentMap = save.CurrentMap;
            AllDistance = save.AllDistance;
            StartTrigger = save.StartTrigger;
            _datas = save.Datas;
            // All restored keys count as read from the save for IsLoaded.
            _loaded.UnionWith(_datas.Keys);
            StartGame();
        }

        /// <summary>
        /// 快速存档
        /// </summary>
        public void SaveFast()
        {
            SaveTagged(QuickSaveTag);
        }

        /// <summary>
        /// 自动存档（设置中开启时）
        /// </summary>
        public void SaveAuto()
        {
            // Auto-save is on unless the setting is stored as something other than 1.
            if (PlayerPrefs.GetInt("EnableAutoSave", 1) == 1)
            {
                SaveTagged(AutoSaveTag);
            }
        }

        private void SaveTagged(string tag)
        {
            // Older saves with the same map and tag are deleted first, so each map keeps one per
            // tag. With map 3, "3_" does not match "31_…" because of the underscore.
            foreach (FileInfo file in Files().Where(f => f.Name.StartsWith(CurrentMap + "_") && f.Name.EndsWith("_" + tag + ".json")))
            {
                file.Delete();
            }
            SaveToFile(CurrentMap + "_" + GetFileName() + "_" + tag + ".json");
        }

        /// <summary>
        /// 快速读档：读最新的快速存档
        /// </summary>
        public void FastLoad()
        {
            // The newest file across all maps whose name ends in the quick tag is chosen.
            FileInfo file = SortFiles(Files()).FirstOrDefault(f => f.Name.EndsWith("_" + QuickSaveTag + ".json"));
            if (file == null)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                    Singleton<Localization>.Instance.GetText("Data_LoadWrong"), null, "Common_Confirm", () => { }));
                return;
            }
            // Workshop items and tables are refreshed before the load, which then runs inside the
            // callback.
            PreLoadAllUGCItem(() => LoadFromFile(file.Name));
        }

        /// <summary>
        /// 失败后读本地图的存档（0为最新），没有则回到标题
        /// </summary>
        public void FailReLoad(int index)
        {
            // Only this map's saves are considered, newest first. An index past the last one falls
            // back to the title screen.
            FileInfo file = SortFiles(Files()).Where(f => f.Name.StartsWith(CurrentMap + "_")).Skip(index).FirstOrDefault();
            if (file == null)
            {
                BackToMainmenu();
                return;
            }
            LoadFromFile(file.Name);
        }

        /// <summary>
        /// 把当前日志写入报告文件
        /// </summary>
        public void ReportBug()
        {
            // Each report gets its own file named by the local time to the second.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "BugReport_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt"),
                GameMgr.Get<IDailyRecordManager>().GetLog());
        }

        #endregion
    }
}
