/*
 * Holds one AllWeather record, created along with the Weather object, whose public fields describe
 * a single weather entry; no behavior is defined.
 */
using UnityEngine;
using IxraTor.Core;
using IxraTor.Utilities;
using IxraTor.Main;

public class Weather
{

    public AllWeather allweather = new AllWeather(); //天气item类

    public class AllWeather
    {//分别是 强度，持续时间，名字, 变化后的天气id, 开始时间, 一般持续时间, 负重
        public int EffectPower;
        public string Name;
        public int EffectBurden;
        public string ChangeTo;
        public GameDateTime Start;
        public GameDateTime Last;
        public int id;
    }
}
