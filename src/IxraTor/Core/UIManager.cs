/*
 * Opens, tracks and closes windows. A window name is matched to a UIBase subclass found by
 * reflection, its prefab is instantiated from "UI/" plus the name, and the instance is parented
 * under a per-layer child of a canvas root that is built on first use. Open windows are kept in
 * one list in opening order. Open reuses a tracked instance with the same name and tag rather than
 * making a second one, and the Find family reads that list. Opening and closing are announced as
 * HookType messages, and a handler of the OpenUI hook can cancel an open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxraTor.Utilities;
using UnityEngine;

namespace IxraTor.Core
{
    /// <summary>
    /// 界面管理：按名字加载界面预制体、挂上界面脚本、按层排列、打开与关闭
    /// </summary>
    public class UIManager : MonoSingleton<UIManager>
    {
        public const int SHOW_NORMAL = 0;
        public const int SHOW_INTUPLE = 1;

        public enum UIFrame
        {
            Bottom = 0,
            Middle = 2,
            Top = 4
        }

        /// <summary>
        /// 预制体名与界面类名不同的界面
        /// </summary>
        private static readonly Dictionary<string, string> WindowClasses = new Dictionary<string, string>
        {
            { "Start_UI", "StartUI" },
            { "Main_UI", "MainUI" },
            { "SplashScript", "Splash" },
            { "DialogPeopleWindowUI", "DialogWindowUI" },
            { "DialogPeople2WindowUI", "DialogWindowUI" },
            { "DialogVerWindowUI", "DialogListWindowUI" },
            { "PlotUI2", "PlotUI" },
            { "ChooseAmountPanel", "ChooseAmountUI" },
            { "Dungeon_ExplorerRewardUI", "DungeonExplorerRewardUI" },
            { "PubWindow", "BarWindow" },
            { "BattleWindow", "BattleWindowNew" },
            { "AreaType", "Area" },
        };

        /// <summary>
        /// 名字在运行时拼出的界面：前缀→界面类名（MapCalculation的"Maptest_"+关卡号）
        /// </summary>
        private static readonly Dictionary<string, string> WindowClassPrefixes = new Dictionary<string, string>
        {
            { "Maptest_", "MapUI" },
        };

        /// <summary>
        /// Cache of every concrete UIBase subclass by simple class name, filled on the first lookup
        /// and shared by all managers; if two classes share a simple name, the one enumerated later
        /// overwrites the earlier.
        /// </summary>
        private static Dictionary<string, Type> _uiTypes;

        /// <summary>
        /// Windows in the order they were first created; reopening an existing window does not move
        /// it, so GetUI's last match is the most recently created instance.
        /// </summary>
        private readonly List<UIBase> _opened = new List<UIBase>();
        private Transform _root;

        /// <summary>
        /// Builds the canvas root on first access and parents it to the manager with
        /// worldPositionStays false, so it keeps its local transform instead of being adjusted to
        /// stay in place.
        /// </summary>
        private Transform Root
        {
            get
            {
                if (_root == null)
                {
                    _root = new GameObject("UIRoot", typeof(Canvas)).transform;
                    _root.SetParent(transform, false);
                }
                return _root;
            }
        }

        private static Type WindowType(string name)
        {
            if (_uiTypes == null)
            {
                _uiTypes = new Dictionary<string, Type>();
                // Only types in UIBase's own assembly are scanned, so a window class defined in
                // another assembly is never found.
                foreach (Type type in typeof(UIBase).Assembly.GetTypes().Where(t => typeof(UIBase).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    _uiTypes[type.Name] = type;
                }
            }
            // Prefab names listed in WindowClasses map to their class; any other name is taken as
            // the class name itself, for example "DialogPeople2WindowUI" resolves to
            // DialogWindowUI and "Splash" to Splash.
            string className = WindowClasses.TryGetValue(name, out string mapped) ? mapped : name;
            // Prefix rules are checked after the exact map and override it, and the last matching
            // prefix wins; "Maptest_3" resolves to MapUI.
            foreach (KeyValuePair<string, string> prefix in WindowClassPrefixes)
            {
                if (name.StartsWith(prefix.Key))
                {
                    className = prefix.Value;
                }
            }
            // Returns null when no class matches, which Open reports as an error.
            return _uiTypes.TryGetValue(className, out Type result) ? result : null;
        }

        /// <summary>
        /// Returns the container for a layer, named "Layer" plus the number, creating it when
        /// absent.
        /// </summary>
        private Transform LayerRoot(int layer)
        {
            string name = "Layer" + layer;
            Transform t = Root.Find(name);
            if (t == null)
            {
                t = new GameObject(name).AddComponent<RectTransform>().transform;
                t.SetParent(Root, false);
                // After a new layer is added, all of the root's children are re-sorted by the
                // number after "Layer" (a substring from index 5), so higher layers come later and
                // draw over lower ones: adding Layer2 beside Layer0 and Layer4 yields 0, 2, 4. Any
                // root child not named "Layer" plus an integer would make int.Parse throw here.
                foreach (Transform other in Root.Cast<Transform>().OrderBy(x => int.Parse(x.name.Substring(5))).ToList())
                {
                    other.SetAsLastSibling();
                }
            }
            return t;
        }

        #region 打开

        /// <summary>
        /// A null tag is treated as "". Reuse needs an exact tag match, whereas Find treats an
        /// empty tag as matching any tag, so Open("X") after Open("X", 0, "a") creates a second
        /// window, while GetUI("X") sees both.
        /// </summary>
        public UIBase Open(string name, int layer = 0, string tag = "", object arg = null)
        {
            // 钩子：处理者设置willReturn时不打开
            var hook = new HookArg(HookType.OpenUI, name, arg);
            Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, hook);
            if (hook.willReturn)
            {
                return null;
            }
            // An already open instance is shown again without being re-created, so CollectObject
            // and Created run once per instance, while OnDisplay runs on every Open.
            UIBase ui = _opened.FirstOrDefault(u => u.UIName == name && u.UITag == (tag ?? ""));
            if (ui == null)
            {
                Type type = WindowType(name);
                if (type == null)
                {
                    Debug.LogError("[UIManager] No window class for " + name);
                    return null;
                }
                // The prefab comes from "UI/" plus the name as given, not the resolved class name,
                // so "DialogPeople2WindowUI" loads its own prefab but carries a DialogWindowUI
                // component.
                GameObject go = Singleton<ResourceManager>.Instance.Instantiate("UI/" + name, null);
                // The object takes the window name, which scene paths such as
                // "Start_UI/StartPannel/Start" rely on.
                go.name = name;
                ui = (UIBase)go.GetComponent(type);
                ui.UIName = name;
                ui.UITag = tag ?? "";
                // A window's own positive UILayer overrides the layer argument; a UILayer of 0 or
                // less lets the caller choose.
                go.transform.SetParent(LayerRoot(ui.UILayer > 0 ? ui.UILayer : layer), false);
                // The window is registered before CollectObject and Created run, so those
                // callbacks can already find it through GetUI or FindUI.
                _opened.Add(ui);
                // 收集子物体并绑定标记了ChildComponentBind的字段
                ui.CollectObject();
                ui.Created();
            }
            // Moves the window to the end of its layer, so it draws over the other windows on the
            // same layer.
            ui.transform.SetAsLastSibling();
            ui.gameObject.SetActive(true);
            ui.OnDisplay(arg);
            // 界面的绑定值提交到子物体上（界面在OnDisplay里自己关掉的除外）
            if (_opened.Contains(ui))
            {
                ui.CommitValue();
            }
            Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, new HookArg(HookType.PostOpenUI, name, ui, arg));
            return ui;
        }

        /// <summary>
        /// The class name doubles as the window name, so this overload only suits windows whose
        /// prefab is named like their class; Open&lt;DialogWindowUI&gt;() loads
        /// "UI/DialogWindowUI".
        /// </summary>
        public T Open<T>(int layer = 0, string tag = "", object arg = null) where T : UIBase
        {
            return (T)Open(typeof(T).Name, layer, tag, arg);
        }

        /// <summary>
        /// 在默认层打开，只给参数
        /// </summary>
        public UIBase Open(string name, object args)
        {
            return Open(name, 0, "", args);
        }

        public T Open<T>(object args) where T : UIBase
        {
            return (T)Open(typeof(T).Name, 0, "", args);
        }

        /// <summary>
        /// 打开前检查界面是否已打开
        /// </summary>
        public bool OpenUICheck(string name)
        {
            // Returns true when a window of that name is already open, under any tag.
            return FindUI(name);
        }

        #endregion

        #region 关闭

        /// <summary>
        /// The tag argument is not consulted: the given instance is closed whatever its tag.
        /// </summary>
        public void Close(UIBase ui, string tag = "")
        {
            // Remove returns false for a window that is not tracked, so closing the same window
            // twice or closing an untracked one does nothing.
            if (ui == null || !_opened.Remove(ui))
            {
                return;
            }
            ui.Closed();
            Singleton<MessageManager>.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, new HookArg(HookType.CloseUI, ui.UIName, ui));
            // The window is deactivated at once because Unity's Destroy only takes effect at the
            // end of the frame; the Closed callback and CloseUI hook run while the object still
            // exists.
            ui.gameObject.SetActive(false);
            Destroy(ui.gameObject);
        }

        /// <summary>
        /// 关闭该名字的界面，返回是否有界面被关闭
        /// </summary>
        public bool Close(string name, string tag = "")
        {
            // The matches are copied first because Close removes from _opened while it is being
            // read; an empty tag closes every window of that name.
            List<UIBase> uis = Find(name, tag).ToList();
            foreach (UIBase ui in uis)
            {
                Close(ui);
            }
            return uis.Count > 0;
        }

        /// <summary>
        /// 关闭所有界面
        /// </summary>
        public void CloseAll()
        {
            // Iterates a snapshot, since each Close shrinks _opened.
            foreach (UIBase ui in _opened.ToList())
            {
                Close(ui);
            }
        }

        #endregion

        #region 查找

        private IEnumerable<UIBase> Find(string name, string tag)
        {
            // Entries whose Unity object is already destroyed compare equal to null and are
            // skipped; an empty or null tag matches any tag.
            return _opened.Where(u => u != null && u.UIName == name && (string.IsNullOrEmpty(tag) || u.UITag == tag));
        }

        public bool FindUI(string name, string tag = "")
        {
            return Find(name, tag).Any();
        }

        public UIBase GetUI(string name)
        {
            // The last match is the most recently created instance of that name, or null when none
            // is open.
            return Find(name, "").LastOrDefault();
        }

        public List<UIBase> GetAll(string name)
        {
            return Find(name, "").ToList();
        }

        #endregion
    }
}
