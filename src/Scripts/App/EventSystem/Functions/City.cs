/*
 * Each class here is an event-system node derived from BaseFunc, and most of them act on the city
 * the player is currently in. GetParams declares the inputs the node expects, and Run reads them
 * back by position from the ParamInfo list. GetItemName gives a slash-separated path that groups
 * the node among others, and GetDescription builds a short label from the same parameter values.
 * Condition nodes return the result of a check, while action nodes do their work and usually
 * return true. City ids come from ICityManager or IStateSceneManager, and in every case an id of 0
 * makes the node skip its work.
 */
using System.Collections.Generic;
using App.Common;
using EventLogicSystem;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

/// <summary>
/// Asks the city manager to show its exit flow, but only while the scene manager reports a city.
/// </summary>
public class ExitCurrentCity : BaseFunc
{
    /// <summary>
    /// Declares no parameters, so Run never reads from the list it is given.
    /// </summary>
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>();

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        // The city id is read from IStateSceneManager here, whereas most nodes below ask
        // ICityManager for it.
        if (GameMgr.Get<IStateSceneManager>().GetCityId() != 0)
            GameMgr.Get<ICityManager>().ShowExitCity();
        return true;
    }

    /// <summary>
    /// The part before the slash is the group this node is listed under, and the part after it is
    /// the entry shown.
    /// </summary>
    public override string GetItemName()
    {
        return "次要功能/离开当前城市";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "离开当前城市";
    }
}

/// <summary>
/// Condition node that checks whether the current city offers the base command named by its single
/// string parameter.
/// </summary>
public class CurrentCityCommand : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {
            new ParamDefinition("城市命令", typeof(string), "")
        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        // A result of 0 means no current city, and the node then returns false without querying
        // commands.
        int id = GameMgr.Get<ICityManager>().GetCityId();
        // The parameter value is passed as its ToString form, so a null value throws here instead
        // of giving false.
        if (id != 0)
            return GameMgr.Get<ICityManager>().CityContainsBaseCommand(id, list[0].Value.ToString());
        return false;
    }

    public override string GetItemName()
    {
        return "判断/城市/当前城市有";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "当前城市有" + list[0].Value;
    }
}

/// <summary>
/// True when the current city can be searched; the grade reported by the search manager is
/// discarded.
/// </summary>
public class CurrentCityCanSearch : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();
        if (id != 0)
            return GameMgr.Get<ISearchCityManager>().CityCanSearch(id, out _);
        return false;
    }

    public override string GetItemName()
    {
        return "判断/城市/当前城市可搜索";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "当前城市可搜索";
    }
}

/// <summary>
/// True only while standing on an underground map inside a city that has a MapTransferModule for
/// that map.
/// </summary>
public class CurrentCityCanTransferToGround : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();
        // The map type check runs after the city check, so GetCurrentMap is never called when
        // there is no city.
        if (id != 0 && GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground)
        {
            // The module is looked up by both city id and current map, so the same city can hold
            // different transfers per map.
            if (GameMgr.Get<ICityManager>().TryGetCityModule<MapTransferModule>(id, Data.Instance.CurrentMap, out _))
            {
                return true;
            }
        }

        return false;
    }

    public override string GetItemName()
    {
        return "判断/城市/当前城市可以前往地面";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "当前城市可前往地面";
    }
}

/// <summary>
/// Action that moves the player from an underground city to the map named by its MapTransferModule.
/// </summary>
public class TransferToGround : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();
        // These checks repeat CurrentCityCanTransferToGround exactly, so a condition node placed
        // before this one predicts its result; change both together.
        if (id != 0 && GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Underground)
        {
            if (GameMgr.Get<ICityManager>().TryGetCityModule<MapTransferModule>(id, Data.Instance.CurrentMap, out MapTransferModule module))
            {
                Debug.Log($"{module.pairUniqueLable}_{module.targetMap}_{module.targetTrigger}");
                // ChangeMap gets the target map and the pair label; targetTrigger appears only in
                // the log line above.
                Data.Instance.ChangeMap(module.targetMap, module.pairUniqueLable);
                return true;
            }
        }
        return false;
    }

    public override string GetItemName()
    {
        return "次要功能/从当前城市前往地面";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "从当前城市前往地面";
    }
}

/// <summary>
/// Mirror of the ground check: true only on a ground map inside a city that has a
/// MapTransferModule.
/// </summary>
public class CurrentCityCanTransferToUnderground : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();
        if (id != 0 && GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Ground)
        {
            if (GameMgr.Get<ICityManager>().TryGetCityModule<MapTransferModule>(id, Data.Instance.CurrentMap, out _))
            {
                return true;
            }
        }

        return false;
    }

    public override string GetItemName()
    {
        return "判断/城市/当前城市可以前往地下";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "当前城市可前往地下";
    }
}

/// <summary>
/// Action that moves the player from a ground city to its paired map, using the same lookup as
/// TransferToGround.
/// </summary>
public class TransferToUnderground : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();
        if (id != 0 && GameMgr.Get<IMapSystem>().GetCurrentMap().mapType == MapTypeEnum.Ground)
        {
            if (GameMgr.Get<ICityManager>().TryGetCityModule<MapTransferModule>(id, Data.Instance.CurrentMap, out MapTransferModule module))
            {
                Debug.Log($"{module.pairUniqueLable}_{module.targetMap}_{module.targetTrigger}");
                Data.Instance.ChangeMap(module.targetMap, module.pairUniqueLable);
                return true;
            }
        }
        return false;
    }

    public override string GetItemName()
    {
        return "次要功能/从当前城市前往地下";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "从当前城市前往地下";
    }
}

/// <summary>
/// True when the dungeon manager accepts the current map and city; the dungeon id it returns is
/// dropped.
/// </summary>
public class CurrentCityCanEnterDungeon : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();
        if (id != 0)
        {
            // The map comes first and the city id second here, which is the reverse of the
            // transfer lookups.
            return GameMgr.Get<IDungeonCityManager>().CityCanEnterDungeon(Data.Instance.CurrentMap, id, out int _);
        }
        return false;
    }

    public override string GetItemName()
    {
        return "判断/城市/当前城市可以进入地牢";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "当前城市可进入地牢";
    }
}

/// <summary>
/// Opens a confirmation dialog for the current city's dungeon, with the preparation screen behind
/// the confirm callback.
/// </summary>
public class EnterCurrentCityDungeon : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int cityId = GameMgr.Get<ICityManager>().GetCityId();
        if (cityId != 0)
        {
            // The dungeon id from this check is the one later handed to the preparation screen.
            if (GameMgr.Get<IDungeonCityManager>().CityCanEnterDungeon(Data.Instance.CurrentMap, cityId, out int dungeonId))
            {
                // The dialog argument takes localisation keys for the title, the message and both
                // buttons, with null in the third slot.
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", "EventFunc_EnterDungeon", null,
                "EventFunc_EnterDungeonConfirm", "EventFunc_EnterDungeonCancel",
                () =>
                {
                    // The lambda captures cityId and dungeonId, so it keeps the values read when
                    // Run executed, even if the player's city changes before confirming.
                    MonoSingleton<UIManager>.Instance.Open("DungeonPrepareUI", (int)IxraTor.Core.UIManager.UIFrame.Bottom, "", new DungeonArgs(cityId, dungeonId));
                }));
                // True means the dialog was opened, not that the player confirmed; declining still
                // leaves this node reporting success.
                return true;
            }
        }
        return false;
    }

    public override string GetItemName()
    {
        return "次要功能/进入当前城市地牢";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "进入当前城市地牢";
    }
}

/// <summary>
/// Opens the dungeon reward panel for the current city, passing the dungeon id as the window
/// argument.
/// </summary>
public class OpenCurrentCityDungeonRewardUI : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int cityId = GameMgr.Get<ICityManager>().GetCityId();
        if (cityId != 0)
        {
            if (GameMgr.Get<IDungeonCityManager>().CityCanEnterDungeon(Data.Instance.CurrentMap, cityId, out int dungeonId))
            {
                // The dungeon id comes from the same CityCanEnterDungeon check, so the panel opens
                // only for a city whose dungeon can be entered.
                MonoSingleton<UIManager>.Instance.Open("DungeonExplorerRewardUI", (int)IxraTor.Core.UIManager.UIFrame.Bottom, "", dungeonId);
                return true;
            }
        }
        return false;
    }

    public override string GetItemName()
    {
        return "次要功能/打开当前城市地牢奖励面板";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "打开当前城市地牢奖励面板";
    }
}

/// <summary>
/// True when the current city's appearance name contains the marker text checked below.
/// </summary>
public class CurrentCityIsSelf : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();

        // Both a non-zero id and a successful TryGetCurrent are needed before data is read.
        if (id != 0 && GameMgr.Get<ICityManager>().TryGetCurrent(out CityData data))
        {
            // Contains is a case-sensitive substring test, so "MySelfCity_2" matches and
            // "selfcity" does not.
            return data.AppearanceName.Contains("SelfCity");
        }

        return false;
    }

    public override string GetItemName()
    {
        return "判断/城市/城市为自建城";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "城市为自建城";
    }
}


/// <summary>
/// Condition comparing the current city's search grade with an integer parameter that defaults to
/// 0.
/// </summary>
public class CurrentCitySearchGrade : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {
            new ParamDefinition("剩余物资等级", typeof(int),0)
        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        int id = GameMgr.Get<ICityManager>().GetCityId();
        if (id != 0)
            return GameMgr.Get<ISearchCityManager>().CityCanSearch(id, out int grade)&&grade>(int)list[0].Value;
        return false;
    }

    public override string GetItemName()
    {
        return "判断/城市/当前城市物资等级大于";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "当前城市物资等级大于" + list[0].Value;
    }
}

/// <summary>
/// Starts a search of the current city, scaling quantities by a multiplier parameter that defaults
/// to 1.
/// </summary>
public class SearchCurrentCity : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {
            new ParamDefinition("数量倍增", typeof(int),1)
        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        // Like ExitCurrentCity, this reads the city id from IStateSceneManager.
        int id = GameMgr.Get<IStateSceneManager>().GetCityId();
        if (id != 0)
        {
            Debug.Log(float.Parse(list[0].Value.ToString()));
            // The multiplier is turned into text and parsed as a float, so "2" becomes 2.0, and
            // text that float.Parse rejects throws.
            GameMgr.Get<ISearchCityManager>().ShowSearch(id, float.Parse(list[0].Value.ToString()));
        }
        // Returns true whether or not a city was present, so later nodes cannot tell if a search
        // was shown.
        return true;
    }

    public override string GetItemName()
    {
        return "次要功能/搜索当前城市";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "搜索当前城市";
    }
}

/// <summary>
/// Calls the area item manager's Collect with no parameters and always reports success.
/// </summary>
public class CollectItems : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        GameMgr.Get<IAreaItemManager>().Collect();
        return true;
    }

    public override string GetItemName()
    {
        return "次要功能/采集资源";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "采集资源";
    }
}

/// <summary>
/// Returns the hunt-tracking result from the area item manager directly, so it works as a condition
/// node.
/// </summary>
public class TryTrackHunt : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        return GameMgr.Get<IAreaItemManager>().TryTrackHunt();
    }

    public override string GetItemName()
    {
        return "次要功能/是否能成功追踪到猎物";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "是否能成功追踪到猎物";
    }
}

/// <summary>
/// Opens the window named by the parameter in the bottom UI frame with an empty third argument.
/// </summary>
public class OpenUI : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {
            new ParamDefinition("名称", typeof(string), "")
        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        MonoSingleton<UIManager>.Instance.Open(list[0].Value.ToString(), (int)UIManager.UIFrame.Bottom, "");
        return true;
    }

    public override string GetItemName()
    {
        return "次要功能/打开UI";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "打开UI：" + list[0].Value;
    }
}

/// <summary>
/// Takes the window name, a frame number that defaults to 2, and a string argument for the window.
/// </summary>
public class OpenUIWhithParam : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {
            new ParamDefinition("名称", typeof(string), ""),
            new ParamDefinition("层", typeof(int),2),
            new ParamDefinition("参数", typeof(string), "")
        };
        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        // The second parameter is unboxed with a direct cast, so it must hold a boxed int; the
        // name is passed again as the third argument.
        MonoSingleton<UIManager>.Instance.Open(list[0].Value.ToString(), (int)list[1].Value, list[0].Value.ToString(), list[2].Value.ToString());
        return true;
    }

    public override string GetItemName()
    {
        return "次要功能/打开UI";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "打开UI：" + list[0].Value;
    }
}

/// <summary>
/// Closes the window named by the parameter; the empty second argument matches the one used when
/// opening.
/// </summary>
public class CloseUI : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {
            new ParamDefinition("名称", typeof(string), "")
        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        MonoSingleton<UIManager>.Instance.Close(list[0].Value.ToString(), "");
        return true;
    }

    public override string GetItemName()
    {
        return "次要功能/关闭UI";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "关闭UI：" + list[0].Value;
    }
}

/// <summary>
/// Hands control to Data's main menu routine and reports success at once.
/// </summary>
public class BackToMain : BaseFunc
{
    protected override int GetParams(out List<ParamDefinition> list)
    {
        list = new List<ParamDefinition>
        {

        };

        return 0;
    }

    public override bool Run(EventContext context, List<ParamInfo> list)
    {
        MonoSingleton<Data>.Instance.BackToMainmenu();
        return true;
    }

    public override string GetItemName()
    {
        return "次要功能/回到主界面";
    }

    public override string GetDescription(EventContext context, List<ParamInfo> list)
    {
        return "回到主界面";
    }
}
