/// <summary>
/// Internal weather message kinds: none and weather change.
/// </summary>
internal enum WeatherMsg
{
    Non,
    ChangeWeather
}
