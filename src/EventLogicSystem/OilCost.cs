/*
 * Changes the stock of goods 1002 by the fuel a given distance would use, once per two-value
 * group. Run turns each distance into an amount using the vehicle's Speed and the engine's
 * OilConsumptio, and GetDescription renders the same groups as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using Node = IxraTor.Core.Node;
namespace EventLogicSystem
{
    /// <summary>
    /// 消耗油量
    /// </summary>
    public class OilCost : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/消耗每公里油量";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            list.Add(new ParamDefinition("数值",typeof(int),10));
            list.Add(new ParamDefinition("减少/增加", typeof(bool), true));
            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            for (int i = 0; i < list.Count; i += 2)
            {
                // Distance over Speed is rounded up before multiplying: distance 100 at speed 30
                // gives 4, and with consumption 5 the amount is 20.
                int num = (int)Math.Ceiling((int)list[i].Value / (double)MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.Speed) * MonoSingleton<Data>.Instance.Get<AutoData>()._autoMain.engine.OilConsumptio;


                // True subtracts the amount and false adds it, following the order of the
                // parameter's label.
                if ((bool)list[i + 1].Value == true)
                {
                    GameMgr.Get<IItemManager>().GetGoods(1002).GoodsCout -= num;
                }
                else
                {
                    GameMgr.Get<IItemManager>().GetGoods(1002).GoodsCout += num;
                }

            }

            return true;
        }
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder str = new StringBuilder();
            // Shows the raw distance, not the computed fuel amount.
            for (int i = 0; i < list.Count; i += 2)
            {
                if ((bool)list[i + 1].Value == true)
                {
                    str.Append($"消耗{(int)list[i].Value}公里的油耗 ");
                }
                else
                {
                    str.Append($"获得{(int)list[i].Value}公里所消耗的油量 ");
                }
            }
            return str.ToString();
        }

    }
}
