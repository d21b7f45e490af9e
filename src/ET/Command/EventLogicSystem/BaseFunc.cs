/*
 * Defines event-script functions as subclasses of BaseFunc. Each GetParams fills a list of
 * ParamDefinition entries, each with a name, a type and a default value, and returns 0. Run later
 * receives matching ParamInfo values in that same order and casts them back by position. Run
 * either checks a condition and returns the result, or performs an action through services fetched
 * with GameMgr.Get and returns true. GetDescription builds readable text, looking up event
 * template names through context.EventCreator. BuildRoadEvent and ReturnRoadMaterial declare no
 * parameters and read their inputs from context.Params by position instead.
 */
using System.Collections.Generic;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    /// <summary>
    /// A condition that never holds: it takes no parameters and Run returns false unconditionally,
    /// so the only thing it contributes is its description text.
    /// </summary>
    public class TaskThatCantFinishCurrently : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return false;
        }

        public override string GetItemName()
        {
            return "描述/尚且不能完成的任务";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "我们也许永远不能完成这个任务，也许明天就能完成。";
        }
    }

    /// <summary>
    /// Run returns false unconditionally, as in TaskThatCantFinishCurrently. The difference is that
    /// the shown text can be customised through one string parameter.
    /// </summary>
    public class CustomTaskConditionText : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("自定义条件文本", typeof(string), "暂时无法完成的任务")
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return false;
        }

        public override string GetItemName()
        {
            return "描述/自定义任务描述";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // In play mode the authored string parameter is ignored and the text comes from
            // localization instead. Outside play mode the parameter value is shown as typed,
            // falling back to its default when left unchanged.
            if (Application.isPlaying)
            {
                // The key is built from the context's template id, so TemplateId 100 looks up
                // "Event100TaskDes".
                return Singleton<Localization>.Instance.GetText($"Event{context.TemplateId}TaskDes");
            }
            else
            {
                return list[0].Value.ToString();
            }
        }
    }

    /// <summary>
    /// One int parameter holding an event template id, with a default of 100. Run hands it to the
    /// task manager and always reports success.
    /// </summary>
    public class AddTask : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100),
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var taskManager = GameMgr.Get<ITaskManager>();
            // The cast unboxes the stored object, so the value must be a boxed int; any other
            // boxed type throws InvalidCastException.
            taskManager.AddTask((int)list[0].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "常用功能/添加任务";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int)list[0].Value;
            // Find returns null when no template has this id. The null-conditional then yields
            // null, which interpolates as empty, so an unknown id 999 is described as "获得任务[]".
            var eventTemplate = context.EventCreator.GetAllEventTemplate().Find(e=>e.TemplateId==id);
            return $"获得任务[{eventTemplate?.Name}]";
        }
    }

    /// <summary>
    /// Same as AddTask, with a second int parameter (default 1) that is passed as the second
    /// argument of AddTask.
    /// </summary>
    public class AddTaskInSpecificMap : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100),
                new ParamDefinition("地图id", typeof(int), 1)
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var taskManager = GameMgr.Get<ITaskManager>();
            // Parameter order matters here: index 0 is the event id and index 1 is the map id,
            // matching the order declared in GetParams.
            taskManager.AddTask((int)list[0].Value, (int)list[1].Value);

            return true;
        }
        
        public override string GetItemName()
        {
            return "常用功能/添加指定地图的任务";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int)list[0].Value;
            var eventTemplate = context.EventCreator.GetAllEventTemplate().Find(e=>e.TemplateId==id);
            return $"在id为{(int)list[1].Value}的地图获得任务[{eventTemplate?.Name}]";
        }
    }

    /// <summary>
    /// Takes an event id and a bool (default true). Both are forwarded unchanged to
    /// ITaskManager.DelTask, and Run always returns true.
    /// </summary>
    public class DelTask : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100),
                new ParamDefinition("弹出对话框", typeof(bool), true)
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var taskManager = GameMgr.Get<ITaskManager>();
            taskManager.DelTask((int)list[0].Value, (bool)list[1].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "常用功能/删除任务";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int)list[0].Value;
            var eventTemplate = context.EventCreator.GetAllEventTemplate().Find(e=>e.TemplateId==id);
            return $"结束任务[{eventTemplate?.Name}]";
        }
    }

    /// <summary>
    /// Identical in shape to DelTask, but Run calls DelTaskInAllMap instead.
    /// </summary>
    public class DelTaskInAllMap : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100),
                new ParamDefinition("弹出对话框", typeof(bool), true)
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var taskManager = GameMgr.Get<ITaskManager>();
            taskManager.DelTaskInAllMap((int)list[0].Value, (bool)list[1].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "常用功能/删除任务(无论地图)";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int)list[0].Value;
            var eventTemplate = context.EventCreator.GetAllEventTemplate().Find(e=>e.TemplateId==id);
            return $"结束任务[{eventTemplate?.Name}](无论地图)";
        }
    }

    public class CurrentCityExistTask : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100)
            };
            return 0;
        }

        /// <summary>
        /// The result is true only when a current city exists and GetCityId() equals the city id
        /// that TryGetTaskCity reports for the task. The bool returned by TryGetTaskCity is not
        /// checked.
        /// </summary>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            GameMgr.Get<ICityManager>().TryGetCurrent(out var currCity);
            // Without a current city the check fails immediately, and the task manager is never
            // queried.
            if(currCity==null) return false;
            
            GameMgr.Get<ITaskManager>().TryGetTaskCity((int)list[0].Value, out var taskCityId);
            return GameMgr.Get<ICityManager>().GetCityId() == taskCityId;
        }

        public override string GetItemName()
        {
            return "判断/当前城市存在任务";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int)list[0].Value;
            var eventTemplate = context.EventCreator.GetAllEventTemplate().Find(e=>e.TemplateId==id);
            return $"当前城市存在任务{eventTemplate?.Name}";
        }
    }

    /// <summary>
    /// A thin condition that returns whatever ITaskManager.ExistTask reports for the given event
    /// id.
    /// </summary>
    public class ExistTask : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100)
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return GameMgr.Get<ITaskManager>().ExistTask((int)list[0].Value);
        }

        public override string GetItemName()
        {
            return "判断/当前存在任务";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int) list[0].Value;
            var eventTemplate = context.EventCreator.GetAllEventTemplate().Find(e => e.TemplateId == id);
            return $"当前存在任务{eventTemplate?.Name}";
        }
    }

    /// <summary>
    /// Same as ExistTask, but asks ExistTaskInAllMap.
    /// </summary>
    public class ExistTaskInAllMap : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100)
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            return GameMgr.Get<ITaskManager>().ExistTaskInAllMap((int)list[0].Value);
        }

        public override string GetItemName()
        {
            return "判断/当前存在任务(无视地图)";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int) list[0].Value;
            var eventTemplate = context.EventCreator.GetAllEventTemplate().Find(e => e.TemplateId == id);
            return $"当前存在任务{eventTemplate?.Name}(无视地图)";
        }
    }

    /// <summary>
    /// Takes three ints: an event template id, an option index (default 0) and a count (default 1).
    /// Run forwards all three to IEventManager.ContainsEventHistory.
    /// </summary>
    public class ContainsEventHistory : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("事件", typeof(int), 100),
                new ParamDefinition("选项索引", typeof(int), 0),
                new ParamDefinition("数量", typeof(int), 1),
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var tId = (int)list[0].Value;
            var index = (int)list[1].Value;
            var count = (int)list[2].Value;
            return GameMgr.Get<IEventManager>().ContainsEventHistory(tId, index, count);
        }

        public override string GetItemName()
        {
            return "判断/触发过事件";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var tId = (int) list[0].Value;
            var index = (int) list[1].Value;
            // The count stays boxed as object. count.Equals(1) is therefore true only when it
            // holds the int 1; every other value gets the counted wording.
            var count = list[2].Value;
            var selectionName = string.Empty;
            // selectionName starts empty and stays empty unless TryGetSelectionName fills it. An
            // empty name selects the wording without an option.
            context.EventCreator.TryGetSelectionName(tId, index, out selectionName);
            if (Application.isPlaying)
            {
                var eventName = GameMgr.Get<IEventManager>().GetTemplateName(tId);
                // Four localization keys cover the combinations. Suffix 0 is count 1 with no
                // option and suffix 1 is another count with no option. Suffix 2 is count 1 with an
                // option and suffix 3 is another count with an option. For example, count 3 with
                // option "A" uses key …3 with arguments "3", the event name and "A".
                if (string.IsNullOrEmpty(selectionName))
                {
                    if (count.Equals(1)) return Singleton<Localization>.Instance.Format("EventFunc_ContainsEventHistory0",eventName);
                    else return Singleton<Localization>.Instance.Format("EventFunc_ContainsEventHistory1",count.ToString(), eventName);
                }
                else
                {
                    if (count.Equals(1)) return Singleton<Localization>.Instance.Format("EventFunc_ContainsEventHistory2",eventName, selectionName);
                    else return Singleton<Localization>.Instance.Format("EventFunc_ContainsEventHistory3",count.ToString(), eventName, selectionName);
                }
            }
            // Outside play mode the name comes from the creator's template list, and the text is
            // composed directly. Count 1 with no option gives "触发过[name]". Count 2 with option "A"
            // gives "触发过2次[name]并选择[A]".
            var eventName1 = context.EventCreator.GetAllEventTemplate().Find(e=>e.TemplateId==tId)?.Name;
            return $"触发过{(count.Equals(1)?"":$"{count}次")}[{eventName1}]{(string.IsNullOrEmpty(selectionName)?"":$"并选择[{selectionName}]")}";
        }
    }
    public class BuildRoadEvent : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            return 0;
        }

        /// <summary>
        /// context.Params supplies the inputs by position. Index 1 is the trigger id, looked up
        /// with -1 as the second argument. Index 2 selects the build point, and index 3 is only
        /// passed on to the UI. Run returns true whether or not anything opens.
        /// </summary>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var source = GameMgr.Get<IMapSystem>().GetTrigger(context.Params[1], -1);
            var roadCtrl = source.TriggerController as TriggerRoad;
            var buildPoint = roadCtrl.buildPoints[context.Params[2]];

            if (buildPoint.buildingState != TriggerRoad.BuildingState.Built)
            {
                // BuildPointUI opens only when the point is not yet Built and ToStock("Objects")
                // returns non-null.
                if (GameMgr.Get<IItemManager>().ToStock("Objects") != null)
                {
                    // The argument joins Params 1, 3 and 2 in that order, so trigger 5, build
                    // point 2 and Params[3] = 7 produce "5_7_2".
                    UIManager.Instance.Open("BuildPointUI", 1, "", $"{context.Params[1]}_{context.Params[3]}_{context.Params[2]}");
                }
            }
            return true;
        }
        public override string GetItemName()
        {
            return "特殊/开始修路";
        }
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return $"开始修路";
        }
    }
    public class ReturnRoadMaterial : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            return 0;
        }

        /// <summary>
        /// Reads context.Params as key/value pairs starting at index 1, so index 0 is skipped. It
        /// adds the collected goods to the inventory and then shows a confirmation dialog listing
        /// them.
        /// </summary>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var stock = new StockInfo();
            // With six entries, the pairs taken are (1,2) and (3,4). At i = 5 there is no partner,
            // so the loop breaks and the trailing entry is dropped.
            for (var i = 1; i < context.Params.Count; i += 2)
            {
                if (i + 1 < context.Params.Count)
                {
                    stock.Add(context.Params[i], context.Params[i+1]);
                }
                else
                {
                    break;
                }
            }

            // The goods are added before the dialog opens. The dialog text is built from the same
            // StockInfo, so it lists exactly what was added.
            GameMgr.Get<IItemManager>().AddGoods(stock);
            UIManager.Instance.Open("DialogWindowUI", 2, "",
                new DialogWindowUI.DialogWindowUIArg("Common_Inform",
                Singleton<Localization>.Instance.Format("EventFunc_RecycleRoadMat",stock.ToString("Object")), null
                , "Common_Confirm", null, -1));

            return true;
        }
        public override string GetItemName()
        {
            return "特殊/返还修路物资";
        }
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return $"返还修路物资";
        }
    }
    public class SetRunnerEnable : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("RunnerId", typeof(int), 1));
            list.Add(new ParamDefinition("是否活跃", typeof(bool), true));
            return 0;
        }

        /// <summary>
        /// Searches map triggers for a TriggerRunnerEvent whose runner Id equals the first
        /// parameter, passing 100000f and a list that collects the matches. Run returns true even
        /// when nothing is found.
        /// </summary>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var triggers = new List<MapTrigger>();
            if (GameMgr.Get<IMapSystem>().FindTrigger(trigger => trigger.TriggerController is TriggerRunnerEvent
            runner && runner.runner.Id == (int)list[0].Value, 100000f, triggers))
            {
                (triggers[0].TriggerController as TriggerRunnerEvent).enable = (bool)list[1].Value;
            }

            return true;
        }

        public override string GetItemName()
        {
            return "次要功能/设置Runner状态";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // The bool parameter only chooses between the two state words; the id is shown as
            // stored.
            return $"设置ID为{list[0].Value}的Runner为{((bool)list[1].Value?"活跃":"不活跃")}";
        }
    }
}
