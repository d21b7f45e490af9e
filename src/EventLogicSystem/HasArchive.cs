/*
 * Two event functions are defined here. HasArchive is a condition that asks ArchivementMono
 * whether an achievement ID is recorded. GetBattle is an action that opens UnderAttackUI with a
 * battle ID string built from its parameters. Both read their parameters by position, in the order
 * their definition lists declare them.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class HasArchive : BaseFunc
    {
        public override string GetItemName()
        {
            return "特殊/已完成成就";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("成就id", typeof(string),"Event449")
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            // The parameter value is converted to a string before lookup, so any stored type is
            // accepted.
            var archivementId = list[0].Value.ToString();
            return MonoSingleton<ArchivementMono>.Instance.HasArchive(archivementId);
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            // Both branches resolve the achievement name from the Archivement table. The editor
            // branch builds plain text, and runtime uses the EventFunc_HasArchive localized
            // format.
            if (!Application.isPlaying)
            {
                var archivementId = list[0].Value.ToString();
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("完成成就：" + context.Table.GetString("Archivement", archivementId, "Name"));
                return stringBuilder.ToString();
            }
            else
            {
                var archivementId = list[0].Value.ToString();
                return Singleton<Localization>.Instance.Format("EventFunc_HasArchive",context.Table.GetString("Archivement", archivementId, "Name"));
            }
        }
    }

    public class GetBattle : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/触发战斗";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>()
            {
                new ParamDefinition("感染度", typeof(int), 10),
                new ParamDefinition("固定感染度0，当地感染度1，人类战斗2", typeof(int), 0),
                new ParamDefinition("胜利失败后触发事件", typeof(int), 0),
                new ParamDefinition("无法逃跑+撤退", typeof(bool), false)
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var id = "";
            var DC = "";
            var mode = (int)list[1].Value;
            // Modes 0, 2 and any other value use the threshold as the ID, while mode 1 uses -1.
            // Mode 2 and unknown modes also keep "_" plus the mode number as a suffix.
            switch (mode)
            {
                case 0:
                    id = ((int)list[0].Value).ToString();
                    break;
                case 1:
                    id = (-1).ToString();
                    break;
                case 2:
                    id = ((int)list[0].Value).ToString();
                    DC = "_" + list[1].Value.ToString();
                        break;
                default:
                    id = ((int)list[0].Value).ToString();
                    DC = "_" + list[1].Value.ToString();
                    break;
            }

            // The result code is appended only when it is non-zero.
            if (list.Count > 2)
            {
                if ((int)list[2].Value != 0)
                {
                    //1:抢劫结果 2:匪徒结果 3:赏金猎人
                    id = id + "_" + ((int)list[2].Value).ToString();
                }
            }

            // For example, threshold 10, mode 2, result 3 and the flag set give "!10_3_2". Mode 1
            // with result 0 and the flag clear gives "-1".
            id = ((bool)list[3].Value ? "!" : "") + id + DC;

            var UIM = MonoSingleton<UIManager>.Instance;
            // If UnderAttackUI is already open, Run returns false and does not open a second one.
            if (UIM.FindUI("UnderAttackUI",""))
            {
                return false;
            }
            MonoSingleton<UIManager>.Instance.Open("UnderAttackUI",UIOpenMode.HideCurrentAndPushStackFront, "",id);
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            // Modes outside 0 to 2 add no battle text. Result codes 1 to 3 have fixed text, and
            // any other non-zero code is shown as a number.
            switch ((int)list[1].Value)
            {
                case 0:
                    str.Append(string.Format("触发一次感染度为{0}的战斗", (int)list[0].Value));
                    break;
                case 1:
                    str.Append(string.Format("触发一次当地感染度的战斗"));
                    break;
                case 2:
                    str.Append(string.Format("触发一次感染度为{0}的和人的战斗", (int)list[0].Value));
                    break;
            }

            if (list.Count > 2)
            {
                switch ((int)list[2].Value)
                {
                    case 0:
                        break;
                    case 1:
                        str.Append(string.Format("触发抢劫结果"));
                        break;
                    case 2:
                        str.Append(string.Format("触发匪徒结果"));
                        break;
                    case 3:
                        str.Append(string.Format("触发赏金猎人"));
                        break;
                    default:
                        str.Append(string.Format("触发一次战斗结果为事件：{0}",(int)list[2].Value));
                        break;
                        
                }
            }

            return str.ToString();
        }
    }
}
