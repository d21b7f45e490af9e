/*
 * Condition function that uses reflection to compare a named field on the vehicle's buff effect
 * object against a threshold.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class HasAutoBuff : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/车辆拥有buff";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("Buff", typeof(string), "null"));
            list.Add(new ParamDefinition("数值", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The buff name must exactly match a public field of the _buffEffect type, and that
            // field's value must unbox to int. The comparison is strictly greater, so a field
            // value of 3 with a threshold of 3 gives false.
            return (int)MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect.GetType().GetField(list[0].Value.ToString()).GetValue(MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain._buffEffect) > (int)list[1].Value;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("车辆的{0}属性大于{1}", (string)list[0].Value, (int)list[1].Value));

            return sb.ToString();
        }

    }
}
