/*
 * Declares season and weather queries plus a manual weather switch.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public interface IWeatherManager
{
    string GetCurSeason();
    void SwitchWeatherMono();//排查问题用的
    List<Weather> GetWeathers();
}
