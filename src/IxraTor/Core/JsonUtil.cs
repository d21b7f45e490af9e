/*
 * Json helpers that share one Newtonsoft settings object, so Serialize and Deserialize agree on
 * type names. ResourceManager uses them for the ignore list.
 */
using Newtonsoft.Json;

namespace IxraTor.Core
{
    public static class JsonUtil
    {
        /// <summary>
        /// 字段声明为基类的对象（地图的触发器行为、碰撞体、城市模块等）按"$type"还原为子类，与存档相同
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        public static string Serialize(object obj, bool indented)
        {
            // Auto type handling writes "$type" only where an object's runtime type differs from
            // the declared type.
            return JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None, Settings);
        }
    }
}
