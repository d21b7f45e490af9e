/*
 * Test action with no parameters that tells the dungeon city manager to reset all dungeons.
 */
using System.Collections.Generic;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class ResetAllDungeon : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/重置所有地牢";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // No result is read from the manager, so Run reports success whatever the reset does.
            GameMgr.Get<IDungeonCityManager>().ResetAllDungeons();
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            return "重置所有地牢";
        }
    }
}
