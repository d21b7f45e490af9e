/*
 * Event condition that compares the id of the current weather in the Default WeatherData with an
 * integer parameter, which defaults to 1.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections.Generic;

namespace EventLogicSystem
{
    public class WeatherIs : BaseFunc
    {
        protected override int GetParams(out List<ParamDefinition> list)
        {
            List<ParamDefinition> ps = new List<ParamDefinition>();

            //传入参数类型 类型必须为基础类型
            ps.Add(new ParamDefinition("天气", typeof(int), 1));
            list = ps;
            return 0;
        }

        public override bool Run(EventContext context, List<ParamInfo> list)
        {
            var weatherId = (int)list[0].Value;//天气ID
            // The condition's value is the equality itself, so any other weather id makes it
            // false.
            return MonoSingleton<App.Common.Data>.Instance.Get<WeatherData>("Default").NowWeather.allweather.id == weatherId;

        }

        public override string GetItemName()
        {
            return "判断/当前天气为";
        }

        public override string GetDescription(EventContext context, List<ParamInfo> list)
        {
            //获取描述，会将返回结果打到EventDesLabel

            return "当前天气为" + list[0].Value;
        }
    }
}
