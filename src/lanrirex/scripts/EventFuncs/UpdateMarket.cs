/*
 * Test action that reinitialises the market and then updates the city materials through the search
 * city manager. It returns true without checking either call.
 */
using System.Collections.Generic;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class UpdateMarket : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/刷新所有商店和搜索点";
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
            // The market is initialised first, and the search-city materials are updated after it.
            GameMgr.Get<IMarketManager>().InitMarket();
            GameMgr.Get<ISearchCityManager>().UpdateCityMatrial();
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {            
            return "刷新商店";
        }
    }
}
