/*
 * Event step with no parameters: Run asks the map system to begin driving and time through
 * BeginDriveAndTime and returns true, while GetDescription returns a fixed label.
 */
using IxraTor.Core;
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
    /// 继续前进
    /// </summary>
    public class ContinueGo : BaseFunc
    {
        public override string GetItemName()
        {
            return "次要功能/继续前进";
        }
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();
            return 0;
        }
     
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
           
            // The parameter list is never read, so any values passed in have no effect.
            GameMgr.Get<IMapSystem>().BeginDriveAndTime();       
            return true;
        }
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder str = new StringBuilder();
            str.Append($"继续前进");
            return str.ToString();
        }

    }
}
