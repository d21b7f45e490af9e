/*
 * Holds the battle background images and picks a weather transition. Start caches the Sun,
 * OverCast and Night images from the collected objects, and Update refreshes the current weather
 * each frame. ToDay starts the sun coroutine for weather id 0 and the overcast one for any other
 * id.
 */
using App.Common;
using IxraTor.Core;
using IxraTor.Utilities;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗背景
/// </summary>
public class BackControl : UIBase
{
    Image Sun;
    Image OverCast;
    Image Night;
    Weather _now;
    Coroutine BackGround;
    void Start()
    {
        CollectObject();
        Sun = _gos["Sun"].GetComponent<Image>();
        OverCast = _gos["OverCast"].GetComponent<Image>();
        Night = _gos["Night"].GetComponent<Image>();
    }
    void Update()
    {
        _now = MonoSingleton<Data>.Instance.Get<WeatherData>().NowWeather;
    }
    void ChaneBackGround(IEnumerator ie)
    {
       if(BackGround!=null)
            BackGround =null;
        // BackGround keeps the handle of the transition started last.
        BackGround = StartCoroutine(ie);
    }
    IEnumerator ToSun()
    {

        yield return 0;
    }
    IEnumerator ToOverCast()
    {

        yield return 0;
    }
    IEnumerator ToNight()
    {

        yield return 0;
    }
    void ToDay()
    {
        if(_now.allweather.id==0)
        {
            ChaneBackGround(ToSun());
        }
        else
        {
            ChaneBackGround(ToOverCast());
        }
    }
}
