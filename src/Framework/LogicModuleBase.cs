/*
 * Base class with empty lifecycle hooks that modules override, plus RegisterData, which fetches a
 * named save-data object from the Data singleton and reports whether it came from a loaded save.
 */
using App.Common;
using IxraTor.Utilities;

/// <summary>
/// 逻辑模块基类：由GameMgr在游戏开始时创建，依次调用Awake、Init，之后每帧Update/FixedUpdate
/// </summary>
public class LogicModuleBase
{
    public virtual void Awake()
    {
    }

    public virtual void Init()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void OnDestroy()
    {
    }

    /// <summary>
    /// 取得存档数据：读档时为存档中的数据，返回true；新游戏时为新建的数据，返回false
    /// </summary>
    protected bool RegisterData<T>(out T data, string name = DataName.Default) where T : GameDataBase, new()
    {
        data = MonoSingleton<Data>.Instance.Get<T>(name);
        return MonoSingleton<Data>.Instance.IsLoaded<T>(name);
    }
}
