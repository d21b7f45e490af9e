/*
 * Condition and action functions that place or check trigger regions on the map, mostly around the
 * main runner's current position. The two Add actions register an event region at a random point a
 * given distance from the runner and always succeed. The EnterMapTriggerTask variants ask the map
 * system to find or create a task region for the running template, record the returned trigger id
 * with the task manager on every Run, and return the map system's result. The variants differ in
 * what they pass to filter triggers: an empty string, a region string, a predicate on one info
 * name, or a predicate requiring several underscore-separated names. The last variant instead uses
 * a fixed position on a given map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace EventLogicSystem
{
    public class AddMapRunnerTriggerEvent : BaseFunc
    {
        /// <summary>
        /// The order of these entries is the contract with Run: list[0] is the event id, list[1]
        /// the region radius, list[2] the distance, and list[3] to list[6] the runner movement
        /// values.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("事件", typeof(int), 100));
            l.Add(new ParamDefinition("区域半径", typeof(float), 30f));
            l.Add(new ParamDefinition("距离", typeof(float), 60f));
            l.Add(new ParamDefinition("移动速度", typeof(float), 0.5f));
            l.Add(new ParamDefinition("巡逻半径", typeof(float), 200f));
            l.Add(new ParamDefinition("移动时间", typeof(float), 600f));
            l.Add(new ParamDefinition("停止时间", typeof(float), 100f));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The target point is chosen from the main runner's position and the distance in
            // list[2], and list[1] then becomes the region radius. list[5] and list[6] are boxed
            // floats, so they must be unboxed as float before the int conversion. That conversion
            // truncates toward zero, so 600.9 becomes 600.
            GameMgr.Get<IMapSystem>()
                .AddRunnerEventRegion((int) list[0].Value,
                    GameMgr.Get<IMapSystem>().GetRandomTargetPosition(GameMgr.Get<IMapSystem>().MainRunner.Position,
                        (float) list[2].Value), (float) list[1].Value, (float) list[3].Value, (float) list[4].Value,
                    (int) (float) list[5].Value, (int) (float) list[6].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "判断/任务/添加地图可移动触发点到当前位置（未经测试，谨慎使用）";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int) list[0].Value;
            var item = context.EventCreator.GetAllEventTemplate().Find(e => e.TemplateId == id);
            // The distance shown is the raw list[2] value with a km suffix, so a distance of 60
            // reads as 60km followed by the event name.
            return list[2].Value + "km 处出现事件[" + item.Name + "]";
        }
    }

    public class AddMapTriggerEvent : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("事件", typeof(int), 100));
            l.Add(new ParamDefinition("区域半径", typeof(float), 30f));
            l.Add(new ParamDefinition("距离", typeof(float), 0f));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Same placement as the runner variant but with no movement data: a random point
            // list[2] away from the runner, with radius list[1]. The default distance here is 0
            // rather than 60.
            GameMgr.Get<IMapSystem>().AddEventRegion((int) list[0].Value,
                GameMgr.Get<IMapSystem>().GetRandomTargetPosition(GameMgr.Get<IMapSystem>().MainRunner.Position,
                    (float) list[2].Value), (float) list[1].Value);
            return true;
        }

        public override string GetItemName()
        {
            return "判断/任务/添加地图触发点到当前位置";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var id = (int) list[0].Value;
            var item = context.EventCreator.GetAllEventTemplate().Find(e => e.TemplateId == id);
            return list[2].Value + "km 处出现事件[" + item.Name + "]";
        }
    }

    public class EnterMapTriggerTask : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("半径", typeof(float), 30f));
            l.Add(new ParamDefinition("距离", typeof(float), 0f));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Distance (list[1]) is passed before radius (list[0]), the reverse of their order in
            // GetParams. The out id is the trigger found or created for this template, and the
            // bool result is what the condition reports.
            var result = GameMgr.Get<IMapSystem>().CheckOrCreateTaskRegion(out int id, context.TemplateId,
                GameMgr.Get<IMapSystem>().MainRunner.Position,
                (float) list[1].Value, (float) list[0].Value, "");
            // Runs on every evaluation, whether or not the result is true, so the task always
            // points at the latest trigger id.
            GameMgr.Get<ITaskManager>().SetTaskTargetTrigger(context.TemplateId, id);
            return result;
        }

        public override string GetItemName()
        {
            return "判断/任务/生成并判断到达地点";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return Application.isPlaying ? Localization.Instance.GetText("EventFunc_ArriveTarget") : "到达任务目标地点";
        }
    }

    public class EnterMapTriggerTaskSpecial : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("半径", typeof(float), 30f));
            l.Add(new ParamDefinition("距离", typeof(float), 0f));
            l.Add(new ParamDefinition("限定区域", typeof(string), ""));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Same as EnterMapTriggerTask, but the third parameter's string is handed to the map
            // system in place of the empty string.
            var result = GameMgr.Get<IMapSystem>().CheckOrCreateTaskRegion(out int id, context.TemplateId,
                GameMgr.Get<IMapSystem>().MainRunner.Position,
                (float) list[1].Value, (float) list[0].Value, (string) list[2].Value);
            GameMgr.Get<ITaskManager>().SetTaskTargetTrigger(context.TemplateId, id);
            return result;
        }

        public override string GetItemName()
        {
            return "判断/任务/生成并判断到达地点(判定区域)";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return Application.isPlaying ? Localization.Instance.GetText("EventFunc_ArriveTarget") : "到达任务目标地点";
        }
    }

    public class EnterMapTriggerTaskByParam : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("半径", typeof(float), 30f));
            l.Add(new ParamDefinition("距离", typeof(float), 0f));
            l.Add(new ParamDefinition("限定参数", typeof(string), ""));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // This overload takes a predicate instead of a string. A trigger qualifies only if its
            // controller is a TriggerRegion whose Infos contain an entry whose Name equals
            // list[2].
            var result = GameMgr.Get<IMapSystem>().CheckOrCreateTaskRegion(out int id,
                context.TemplateId,
                GameMgr.Get<IMapSystem>().MainRunner.Position,
                (float) list[1].Value,
                (float) list[0].Value, trigger => trigger.TriggerController is TriggerRegion region &&
                                                  region.Infos.Contains(item =>
                                                      item.Name == (string) list[2].Value));
            GameMgr.Get<ITaskManager>().SetTaskTargetTrigger(context.TemplateId, id);
            return result;
        }

        public override string GetItemName()
        {
            return "判断/任务/生成并判断到达地点(判定区域)";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return Application.isPlaying ? Localization.Instance.GetText("EventFunc_ArriveTarget") : "到达任务目标地点";
        }
    }

    public class EnterMapTriggerTaskByParams : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("半径", typeof(float), 30f));
            l.Add(new ParamDefinition("距离", typeof(float), 0f));
            l.Add(new ParamDefinition("限定参数，用 _ 进行分割", typeof(string), ""));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Names are split on underscores, so "water_north" yields two names, and a region must
            // carry both.
            var Params = ((string) list[2].Value).Split('_');
            var result = GameMgr.Get<IMapSystem>().CheckOrCreateTaskRegion(out int id,
                context.TemplateId,
                GameMgr.Get<IMapSystem>().MainRunner.Position,
                (float) list[1].Value,
                (float) list[0].Value, trigger =>
                {
                    // Starts false so that triggers whose controller is not a TriggerRegion are
                    // rejected. Once a region is found, any missing name clears the flag, and it
                    // stays false for the rest of the loop.
                    var IsEventControl = false;
                    if (trigger.TriggerController is TriggerRegion region)
                    {
                        IsEventControl = true;
                        foreach (var Param in Params)
                        {
                            if (!region.Infos.Contains(item => item.Name == Param))
                            {
                                IsEventControl = false;
                            }
                        }
                    }

                    return IsEventControl;
                });
            GameMgr.Get<ITaskManager>().SetTaskTargetTrigger(context.TemplateId, id);
            return result;
        }

        public override string GetItemName()
        {
            return "判断/任务/生成并判断到达地点(判定区域)，多参数";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return Application.isPlaying ? Localization.Instance.GetText("EventFunc_ArriveTarget") : "到达任务目标地点";
        }
    }

    public class EnterMapTriggerTaskInSpecificPosition : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            var l = new List<ParamDefinition>();
            l.Add(new ParamDefinition("地图Id", typeof(int), 0));
            l.Add(new ParamDefinition("PosX", typeof(float), 0));
            l.Add(new ParamDefinition("PosY", typeof(float), 0));
            l.Add(new ParamDefinition("触发器大小", typeof(float), 20f));
            list = l;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // Unlike the other variants, the position is the fixed PosX/PosY pair on the map id in
            // list[0] rather than the runner's position, and list[3] sets the trigger size.
            var result = GameMgr.Get<IMapSystem>().CheckOrCreateTaskRegionInSpecificPosition((int) list[0].Value,
                context.TemplateId, (float) list[1].Value, (float) list[2].Value, out var id, (float) list[3].Value);
            // This overload also records the map id, so the task's target trigger is tied to that
            // map.
            GameMgr.Get<ITaskManager>().SetTaskTargetTrigger(context.TemplateId, (int) list[0].Value, id);
            return result;
        }

        public override string GetItemName()
        {
            return "判断/任务/指定位置与地图生成检测判定区域";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return Application.isPlaying ? Localization.Instance.GetText("EventFunc_ArriveTarget") : "到达任务目标地点";
        }
    }
}
