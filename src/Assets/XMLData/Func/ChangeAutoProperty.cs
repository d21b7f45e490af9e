/*
 * Adjusts one of six stats on the default vehicle data by a signed amount, reading parameters in
 * triples. GetParams declares one triple: property selector, add/subtract flag and amount. Run and
 * GetDescription both step through the parameter list three at a time, so the list length must be
 * a multiple of three. Run changes the _autoMain object from the shared Data singleton.
 * GetDescription renders the same triples as text without touching game state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using System;

namespace EventLogicSystem
{
    /// <summary>
    /// Selector values 0 to 5 map to Durable, engine EngineDurable, Burden, Load, MaxDurable and
    /// Comfort, in that order, in both Run and GetDescription.
    /// </summary>
    public class ChangeAutoProperty : BaseFunc
    {
        public override string GetItemName()
        {
            return "常用功能/改变战车属性函数";
        }

        /// <summary>
        /// Declares the triple with defaults of selector 0, add flag true and amount 10. The
        /// returned count of 3 matches the stride used when the values are read back.
        /// </summary>
        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>();

            list.Add(new ParamDefinition("战车属性", typeof(int), 0));
            list.Add(new ParamDefinition("添加/删除", typeof(bool), true));
            list.Add(new ParamDefinition("数值", typeof(int), 10));

            return list.Count;
        }

        /// <summary>
        /// Triples are applied in list order: true adds the amount and false subtracts it. For
        /// example, selector 2, false, 10 lowers Burden by 10. No clamping is done here.
        /// </summary>
        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            for (int i = 0; i < list.Count; i += 3)
            {
                int tmpInt1 = (int)list[i].Value;
                bool tmpBool = (bool)list[i + 1].Value;
                int tmpInt2 = (int)list[i + 2].Value;

                // An unrecognised selector ends the loop with false, but changes already made by
                // earlier triples stay in place.
                switch (tmpInt1)
                {
                    case 0:
                        if (tmpBool)
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Durable += tmpInt2;
                        }
                        else
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Durable -= tmpInt2;
                        }
                        // Only the Durable change opens a dialog. The localized message receives
                        // the signed amount as text, such as "+10" or "-10", and the confirm
                        // callback does nothing.
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Localization.Instance.Format("EventFunc_ChangeDuable", tmpBool ? ("+" + tmpInt2.ToString()) : ("-" + tmpInt2.ToString())), null, "Common_Confirm", (Action)(() => { return; })));
                        break;
                    case 1:
                        if (tmpBool)
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable += tmpInt2;
                        }
                        else
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.engine.EngineDurable -= tmpInt2;
                        }
                        break;
                    case 2:
                        if (tmpBool)
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden += tmpInt2;
                        }
                        else
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Burden -= tmpInt2;
                        }
                        break;
                    case 3:
                        if (tmpBool)
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Load += tmpInt2;
                        }
                        else
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Load -= tmpInt2;
                        }
                        break;
                    case 4:
                        if (tmpBool)
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxDurable += tmpInt2;
                        }
                        else
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.MaxDurable -= tmpInt2;
                        } break;
                    case 5:
                        if (tmpBool)
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Comfort += tmpInt2;
                        }
                        else
                        {
                            MonoSingleton<Data>.Instance.Get<AutoData>("Default")._autoMain.Comfort -= tmpInt2;
                        }
                        break;
                    default:
                        return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Builds one text fragment per triple, each ending in two spaces so the fragments run
        /// together readably. An unknown selector appends a fixed warning fragment and carries on
        /// to the next triple, whereas Run stops at that point.
        /// </summary>
        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i += 3)
            {
                int tmpInt1 = (int)list[i].Value;
                bool tmpBool = (bool)list[i + 1].Value;
                int tmpInt2 = (int)list[i + 2].Value;

                switch (tmpInt1)
                {
                    case 0:
                        if (tmpBool)
                        {
                            sb.Append(string.Format("车辆耐久回复 {0}  ", tmpInt2));
                        }
                        else
                        {
                            sb.Append(string.Format("车辆耐久减少 {0}  ", tmpInt2));
                        }
                        break;
                    case 1:
                        if (tmpBool)
                        {
                            sb.Append(string.Format("车辆引擎损坏 {0}级  ", tmpInt2));
                        }
                        else
                        {
                            sb.Append(string.Format("车辆引擎回复 {0}级  ", tmpInt2));
                        }
                        break;
                    case 2:
                        if (tmpBool)
                        {
                            sb.Append(string.Format("车辆负担值增加 {0}  ", tmpInt2));
                        }
                        else
                        {
                            sb.Append(string.Format("车辆负担值减少 {0}  ", tmpInt2));
                        }
                        break;
                    case 3:
                        if (tmpBool)
                        {
                            sb.Append(string.Format("车辆负重增加 {0}  ", tmpInt2));
                        }
                        else
                        {
                            sb.Append(string.Format("车辆负重减少 {0}  ", tmpInt2));
                        }
                        break;
                    case 4:
                        if (tmpBool)
                        {
                            sb.Append(string.Format("车辆最大耐久增加 {0}  ", tmpInt2));
                        }
                        else
                        {
                            sb.Append(string.Format("车辆最大耐久减少 {0}  ", tmpInt2));
                        }
                        break;
                    case 5:
                        if (tmpBool)
                        {
                            sb.Append(string.Format("车辆舒适度增加 {0}  ", tmpInt2));
                        }
                        else
                        {
                            sb.Append(string.Format("车辆舒适度减少 {0}  ", tmpInt2));
                        }
                        break;
                    default:
                        sb.Append("有奇怪的数值输入"); break;
                }
            }

            return sb.ToString();
        }
    }
}
