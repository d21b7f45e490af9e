/*
 * Exchanges parts for credits through the market manager, and describes the exchange along with a
 * warning for a negative cost.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class GetMoneyByGear : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/获得信用点数";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("花费零件", typeof(int), 0));
            list.Add(new ParamDefinition("兑换信用点", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            int geMoney = (int)list[1].Value;
            int geGear = (int)list[0].Value;
            // A negative parts cost is rejected with false before the market is called; zero is
            // allowed. BuyMoney receives the credit amount first and the parts cost second, the
            // reverse of the parameter order.
            if (geGear < 0)
                return false;
            GameMgr.Get<IMarketManager>().BuyMoney(geMoney, geGear);
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            
            sb.Append(string.Format("花费{0}零件，兑换{1}信用点", (int)list[0].Value, (int)list[1].Value));
                 // A negative cost is still rendered, followed by a warning that it should not be
                 // below zero, which matches the rejection in Run.
                 if((int)list[0].Value<0)
            {
                sb.Append("（花费不应小于0）");
            }

            return sb.ToString();
        }

    }
}
