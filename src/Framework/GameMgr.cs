/*
 * Holds the logic modules for one game run. StartGame first tears down any earlier run, then finds
 * every concrete LogicModuleBase type whose class name matches a ModuleEnum entry, creates them in
 * enum order, calls Awake on all of them and then Init on all of them. One hidden Driver object
 * forwards Unity's Update and FixedUpdate to each module. Get returns the first module, in that
 * order, that is assignable to the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// 逻辑模块管理：游戏开始时按ModuleEnum创建模块，按类型或接口取模块，每帧驱动模块
/// </summary>
public static class GameMgr
{
    private static readonly List<LogicModuleBase> Modules = new List<LogicModuleBase>();
    private static Driver _driver;

    /// <summary>
    /// 游戏是否已开始（模块已创建）
    /// </summary>
    public static bool Enable { get; private set; }

    /// <summary>
    /// 实现了T的模块
    /// </summary>
    public static T Get<T>() where T : class
    {
        foreach (LogicModuleBase module in Modules)
        {
            if (module is T t)
            {
                return t;
            }
        }
        // Null when no module implements T, as happens before StartGame or after StopGame.
        return null;
    }

    /// <summary>
    /// 按ModuleEnum的顺序创建存在的模块类，调用Awake与Init
    /// </summary>
    public static void StartGame()
    {
        StopGame();
        // Types are grouped by simple name and the first of each is kept, so two classes sharing a
        // name in different namespaces yield one module.
        Dictionary<string, Type> types = typeof(GameMgr).Assembly.GetTypes()
            .Where(t => typeof(LogicModuleBase).IsAssignableFrom(t) && !t.IsAbstract)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
        foreach (ModuleEnum id in Enum.GetValues(typeof(ModuleEnum)))
        {
            // ModuleEnum entries without a matching class are skipped.
            if (types.TryGetValue(id.ToString(), out Type type))
            {
                Modules.Add((LogicModuleBase)Activator.CreateInstance(type));
            }
        }
        Enable = true;
        // The driver survives scene loads and is created once across all restarts.
        if (_driver == null)
        {
            var go = new GameObject("GameMgr");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _driver = go.AddComponent<Driver>();
        }
        // Looping over a copy lets a module change the list from inside Awake without breaking the
        // loop.
        foreach (LogicModuleBase module in Modules.ToArray())
        {
            module.Awake();
        }
        // Every Awake finishes before any Init, so Init may reach other modules through Get.
        foreach (LogicModuleBase module in Modules.ToArray())
        {
            module.Init();
        }
    }

    /// <summary>
    /// 销毁所有模块（回到标题或读档前），去掉它们注册的消息
    /// </summary>
    public static void StopGame()
    {
        foreach (LogicModuleBase module in Modules.ToArray())
        {
            module.OnDestroy();
            // Drops messages tied to the module so its handlers do not outlive it.
            Singleton<MessageManager>.Instance.RemoveAbout(module);
        }
        Modules.Clear();
        Enable = false;
    }

    private sealed class Driver : MonoBehaviour
    {
        private void Update()
        {
            foreach (LogicModuleBase module in Modules.ToArray())
            {
                Run(module.Update);
            }
        }

        private void FixedUpdate()
        {
            foreach (LogicModuleBase module in Modules.ToArray())
            {
                Run(module.FixedUpdate);
            }
        }

        /// <summary>
        /// 一个模块出错不影响其他模块
        /// </summary>
        private static void Run(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
