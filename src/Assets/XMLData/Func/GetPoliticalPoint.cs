/*
 * Adds a signed amount to the team's current political points and tells the player through a
 * dialog whether points were gained or lost.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;

namespace EventLogicSystem
{
    public class GetPoliticalPoint : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/获得政治点数";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("数值", typeof(int), 0));

            return list.Count;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            int tmpInt = (int)list[0].Value;
            // The amount is added with no lower bound in this code, so a loss can take the total
            // below zero.
            GameMgr.Get<ITeamManager>().GetPoliticPoint().CurrentPoliticPoint += tmpInt;

            // Zero counts as a gain, so 0 shows the gain message with 0. For a loss the value is
            // negated for display; for example, -4 is shown as losing 4. Both dialogs pass null as
            // the confirm callback.
            if (tmpInt >= 0)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("EventFunc_GetPP", tmpInt.ToString()), null, "Common_Confirm", null));
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("EventFunc_LosePP", (-tmpInt).ToString()), null, "Common_Confirm", null));
            }
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();

            // Uses the same sign split as Run, printing the magnitude with a gain or loss verb.
            sb.Append(string.Format("{0}{1}政治点数", ((int)list[0].Value >= 0 ? "获得" : "失去"), ((int)list[0].Value >= 0 ? (int)list[0].Value : -(int)list[0].Value)));

            return sb.ToString();
        }

    }
}
