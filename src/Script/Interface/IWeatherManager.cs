using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public interface IWeatherManager
{
    string GetCurSeason();
    void InitWeather(int t);
    void UpdateWeather();
    void SwitchWeatherMono();//排查问题用的
    List<Weather> GetWeathers();
}
