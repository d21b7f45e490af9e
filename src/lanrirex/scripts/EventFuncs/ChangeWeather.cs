/*
 * Test action that overwrites the weather entry currently in effect with the values of another
 * weather ID read from the Weather table. Run scans the weather manager's list for the first entry
 * whose time span contains the current game time. It replaces that entry's id, name and two effect
 * values, then asks the manager to switch weather. GetDescription maps IDs 0 to 5 to fixed names.
 */
using System.Collections.Generic;
using System.Text;
using IxraTor.Utilities;
using UnityEngine;

namespace EventLogicSystem
{
    public class ChangeWeather : BaseFunc
    {
        public override string GetItemName()
        {
            return "测试功能/改变当前天气";
        }

        protected override int GetParams(out List<ParamDefinition> list)
        {
            list = new List<ParamDefinition>
            {
                new ParamDefinition("天气ID", typeof(int), 0),//0
            };
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            int weatherID = (int) list[0].Value;
            foreach (var item in GameMgr.Get<IWeatherManager>().GetWeathers())
            {

                // An entry is active when Start < now < Start + Last, with both bounds strict. If
                // no entry matches, nothing changes and Run still returns true.
                if (item.allweather.Start + item.allweather.Last > GameMgr.Get<IGameTimer>().GetNow() && item.allweather.Start < GameMgr.Get<IGameTimer>().GetNow())
                {
                    // IDs outside 0..5 are replaced by 0 and a log message is written. This is the
                    // same range that GetDescription names.
                    if (weatherID > 5 || weatherID < 0)
                    {
                        weatherID = 0;
                        Debug.Log("改变天气的参数是不是输错了？");
                    }
                    item.allweather.id = weatherID;
                    // All three table reads use the ID as the row key, so the name and effect
                    // values stay in step with the new id.
                    item.allweather.Name = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Weather", weatherID.ToString(),"Name");
                    item.allweather.EffectPower = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Weather", weatherID.ToString(), "EffectPower");
                    item.allweather.EffectBurden = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Weather", weatherID.ToString(), "EffectBurden");
                    // The switch is requested only after the entry is updated. The loop then
                    // stops, so at most one entry changes.
                    GameMgr.Get<IWeatherManager>().SwitchWeatherMono();
                    break;
                }
            }
            return true;
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            var str = new StringBuilder();
            string weatherName = "";
            switch ((int)list[0].Value)
            {
                case 0:
                    weatherName = "晴天";
                    break;
                case 1:
                    weatherName = "阴天";
                    break;
                case 2:
                    weatherName = "小雨";
                    break;
                case 3:
                    weatherName = "暴雨";
                    break;
                case 4:
                    weatherName = "沙暴";
                    break;
                case 5:
                    weatherName = "雪天";
                    break;
                // Other IDs set no name, so only the fixed prefix carries meaning.
                default:
                    break;
            }
            return "改变当前天气为" + weatherName;
        }
    }
}
