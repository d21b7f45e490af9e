/*
 * Checks that a fresh map 0 game starts with Sun in Spring. It then steps game time to the end of
 * each spell until one with nonzero EffectPower comes, and checks that the scene's WeatherMono
 * shows something other than Normal. The second test saves and loads, then expects the current
 * weather to be one of the weathers the manager lists.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeatherTests
    {
        [Fact]
        public void TheWeatherChangesAsGameTimePassesAndTheSceneShowsIt()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();
            IGameTimer timer = GameMgr.Get<IGameTimer>();
            WeatherData weather = TestGame.Data.Get<WeatherData>();
            Assert.Equal("Sun", weather.NowWeather.allweather.Name);
            Assert.Equal("Spring", GameMgr.Get<IWeatherManager>().GetCurSeason());

            // ride out each spell until rain, a storm or snow comes
            for (int i = 0; i < 30 && weather.NowWeather.allweather.EffectPower == 0; i++)
            {
                // The loop is capped at 30 spells, so if no rain, storm or snow comes, the assert
                // after the loop fails instead of the time stepping going on.
                Weather.AllWeather spell = weather.NowWeather.allweather;
                while (timer.GetNow() < spell.Start + spell.Last)
                {
                    // Each step asks for the minutes left until the spell ends, e.g. a spell
                    // starting at 8:00 and lasting 3 h, read at 9:30, asks for 90. The while loop
                    // repeats this until Now reaches the end.
                    timer.StepMinute((spell.Start + spell.Last - timer.GetNow()).TotalMinutes, GameTimerFuncTag.NoDriveNoBattle);
                }
                // A new spell is expected to begin exactly where the old one ended.
                Assert.Equal(timer.GetNow(), weather.NowWeather.allweather.Start);
            }
            TestGame.Do("wait 0.1");

            Assert.NotEqual(0, weather.NowWeather.allweather.EffectPower);
            Assert.NotEqual(WeatherMono.WeatherType.Normal, Object.FindObjectOfType<WeatherMono>().CurrentType);
        }

        [Fact]
        public void AfterALoadTheCurrentWeatherIsTheForecastsOwn()
        {
            TestGame.Boot();
            TestGame.Data.LoadLevel(0);
            TestGame.Data.InitGameAll();

            TestGame.Data.SaveToFile("weather.json");
            TestGame.Data.LoadFromFile("weather.json");

            Assert.Contains(TestGame.Data.Get<WeatherData>().NowWeather, GameMgr.Get<IWeatherManager>().GetWeathers());
        }
    }
}
