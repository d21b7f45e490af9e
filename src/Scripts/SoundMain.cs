/*
 * Drives the game's audio by deciding which clip each child AudioSource plays. Each frame, Update
 * calls SetState, then the weather, environment and music setters. The environment and music
 * setters classify the current situation through AreaNowType, which checks open UI windows,
 * dungeon state, the current city and scene parameters in a fixed priority order. ChangeClip does
 * each swap: it fades the named child source down, loads the new clip and fades it back up. The
 * ChangingClip flags stop a second swap from starting on a source while one is running, and
 * PlayEventMusic sets a flag that makes SetMusic leave the music alone while the event UI is open.
 */
using System;
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

public class SoundMain : MonoBehaviour
{
    /// <summary>
    /// Found once in Awake; DayNowType reads its weather type every frame.
    /// </summary>
    WeatherMono _weatherMono;
    void Awake()
    {
        _weatherMono = FindObjectOfType<WeatherMono>();
        // The keys must cover every child name passed to ChangeClip, because ChangeClip indexes
        // this dictionary directly and would throw on an unknown key.
        ChangingClip = new Dictionary<string, bool>();
        ChangingClip["EnviromentSound"] = false;
        ChangingClip["WeatherSound"] = false;
        ChangingClip["StateSound"] = false;
        ChangingClip["MainMusic"] = false;
    }

    void Update()
    {
        // Each setter runs every frame. ChangeClip resets the source volume from PlayerPrefs on
        // every call, but it only starts a fade when the requested clip differs from the loaded
        // one.
        SetState();
        SetWeatherAudio();
        SetEnviroAudio();
        SetMusic();
    }

    /// <summary>
    /// The weather enum name as a string, matched against the case labels in SetWeatherAudio.
    /// </summary>
    public string DayNowType => _weatherMono.WeatherTypes.ToString();
    void SetWeatherAudio()
    {
        string gameObj = "WeatherSound";
        switch (DayNowType)
        {
            case "Normal":
                // An empty clip name clears the weather source after a 0.2 second fade. This case
                // leaves isMusic at its default, so the volume comes from the music setting.
                ChangeClip(gameObj, "", 0.2f);
                break;
            case "Rain":
                // Weather clips fade over one second, and false makes the volume follow the
                // sound-effects setting.
                ChangeClip(gameObj, "Weather/WeatherRain", 1f, false);
                break;
            case "HeavyRain":
                ChangeClip(gameObj, "Weather/WeatherRainStorm", 1f, false);
                break;
            case "Fog":
                ChangeClip(gameObj, "Weather/WeatherSandStorm", 1f, false);
                break;
            case "Snow":
                ChangeClip(gameObj, "Weather/WeatherSnow", 1f, false);
                break;
            default:
                ChangeClip(gameObj, "", 0.2f, false);
                break;
        }
    }

    

    /// <summary>
    /// Passed to ChangeClip as its fade duration in seconds; battle tracks use half of it, which is
    /// 0.2 seconds.
    /// </summary>
    float MusicVolume = 0.4f;
    /// <summary>
    /// Returns a tag for the player's situation, checked in priority order: an open bar window
    /// beats everything, then dungeon state, then other windows, then the player's own city, safe
    /// cities by size, searchable cities, danger from the IV parameter and finally terrain
    /// parameters. It returns an empty string when nothing matches.
    /// </summary>
    public string AreaNowType
    {
        get
        {
            if ( UIManager.Instance.FindUI("BarWindow"))
            {
                return "Bar";
            }
            if (GameMgr.Get<IDungeonCityManager>().CheckInDungeon())
            {
                if (GameMgr.Get<IDungeonBattleManager>().CheckInDungeonBattle())
                {
                    // In a dungeon battle, a human enemy team gives Battle0 and any other team
                    // gives Battle1. Outside a battle, the dungeon counts as DangerArea2.
                    if(GameMgr.Get<IDungeonBattleManager>().GetCurrentBattle().GetEnemyTeam.isHuman)
                        return "Battle0";
                    return "Battle1";
                }
                return "DangerArea2";
            }
            if (UIManager.Instance.FindUI("BattleWindow"))
            {
                // The enemy sprite type is appended as text, and SetMusic has tracks only for the
                // results Battle0, Battle1 and Battle2.
                return "Battle"+UIManager.Instance.GetUI("BattleWindow").GetComponent<BattleWindowNew>().GetEnemySpriteType();
            }

            if (UIManager.Instance.FindUI("FactoryWindow"))
            {
                return "Factory";
            }
            if (UIManager.Instance.FindUI("ShopWindow"))
            {
                return "Shop";
            }
            if (UIManager.Instance.FindUI("LibraryWindow"))
            {
                return "Library";
            }

            // This check comes before the command-state test, so the player's own city is tagged
            // even outside CityState.
            if (GameMgr.Get<ICityManager>().TryGetCurrent(out CityData city) && city.AppearanceName.Contains("SelfCity")) return "SelfCity";
            
            // Cities whose appearance name contains Special skip both the size and search checks
            // and fall through to the parameter checks.
            if (GameMgr.Get<IStateSceneManager>().GetCommandState() == "CityState" && GameMgr.Get<ICityManager>().TryGetCurrent(out CityData cityState) && !cityState.AppearanceName.Contains("Special"))
            {
                // A safe city whose name has none of the four size words falls through to the
                // search check.
                if (cityState.AppearanceName.Contains("SafeCity"))
                {
                   
                    if (cityState.AppearanceName.Contains("Micro")) return "Micro";
                    if (cityState.AppearanceName.Contains("Small")) return "Small";
                    if (cityState.AppearanceName.Contains("Middle")) return "Middle";
                    if (cityState.AppearanceName.Contains("Big")) return "Big";
                   
                }
                if (GameMgr.Get<ISearchCityManager>().CityCanSearch(cityState.CityId, out int searchengineindex))
                {
                    
                    return "SearchPoint";
                }
              
            }

            // IVBias only gates the danger check. While it is not above zero, even an IV of 40
            // gives no danger tag. Otherwise an IV of 30 or more gives DangerArea2, and 10 to 29
            // gives DangerArea.
            GameMgr.Get<IStateSceneManager>().TryGetParams("IVBias", out int safeValue);
            if (GameMgr.Get<IStateSceneManager>().TryGetParams("IV", out int ivValue) && safeValue > 0)
            {
                if (ivValue >= 30) { return "DangerArea2"; }
                if (ivValue >= 10) { return "DangerArea"; }
            }
            // Only whether each key exists matters, and the value is ignored. Keys are tested in
            // this order, so the first one present wins.
            if (GameMgr.Get<IStateSceneManager>().TryGetParams("Wasteland", out int ZoneIndex)) return "Wasteland";

            if (GameMgr.Get<IStateSceneManager>().TryGetParams("Mount", out int Mount)) return "Mount";
            if (GameMgr.Get<IStateSceneManager>().TryGetParams("Mushland", out int Mushland)) return "Mushland";
            if (GameMgr.Get<IStateSceneManager>().TryGetParams("Swamp", out int Swamp)) return "Swamp";
            if (GameMgr.Get<IStateSceneManager>().TryGetParams("Forest", out int Forest)) return "Forest";
            
            return "";
        }
    }

    /// <summary>
    /// Set by PlayEventMusic and cleared by SetMusic on the first frame the event UI is no longer
    /// found.
    /// </summary>
    bool PlayEventSound;
    /// <summary>
    /// Ambience uses the sound-effects volume. Tags with no case here, such as Bar, Library,
    /// SearchPoint, SelfCity and the battle and danger tags, get the sand ambience with a 0.1
    /// second fade.
    /// </summary>
    void SetEnviroAudio()
    {
        string gameObj = "EnviromentSound";
        switch (AreaNowType)
        {
            case "Factory":
                ChangeClip(gameObj, "Environment/PlaceRepair",0.15f,false);

                break;
            case "Shop":
                ChangeClip(gameObj, "Environment/PlaceStore", 0.15f, false);

                break;
            case "Micro":
                ChangeClip(gameObj, "Environment/SafeCityGarage", 0.2f, false);

                break;
            case "Small":
                ChangeClip(gameObj, "Environment/SafeCityGarage",0.2f,false);

                break;
            case "Middle":
                ChangeClip(gameObj, "Environment/SafeCity",0.2f,false);

                break;
            case "Big":
                ChangeClip(gameObj, "Environment/SafeCity", 0.2f, false);

                break;
            case "Wasteland":
                ChangeClip(gameObj, "Environment/EnvirSand", 0.2f, false);

                break;
            case "Mount":
                ChangeClip(gameObj, "Environment/EnvirSand", 0.2f, false);

                break;
            case "Mushland":
                ChangeClip(gameObj, "Environment/EnvirForest", 0.15f, false);

                break;
            case "Swamp":
                ChangeClip(gameObj, "Environment/EnvirForest", 0.15f, false);

                break;
            case "Forest":
                ChangeClip(gameObj, "Environment/EnvirForest", 0.2f, false);

                break;
            default:
                ChangeClip(gameObj, "Environment/EnvirSand", 0.1f, false);
                break;
        }
    }
    void SetMusic()
    {
        string gameObj = "MainMusic";
        // While the event UI is open and event music is playing, area music is left alone. When
        // the UI closes, the flag is cleared but this frame still returns, so area music resumes
        // on the next frame.
        if (UIManager.Instance.FindUI("NewEventUI"))
        {
            if (PlayEventSound)
            {
                return;
                
            }
        }else if (PlayEventSound)
        {
            PlayEventSound = false;
            return;
        }
        switch (AreaNowType)
        {
            case "Bar":
                ChangeClip(gameObj, "Music/Bar", MusicVolume,true);
                break;
            case "SelfCity":
                ChangeClip(gameObj, "Music/SelfCity", MusicVolume,true);
                break;
            case "Battle0":
                ChangeClip(gameObj, "Music/Battle0",MusicVolume/2);
                break;
            case "Battle1":
                ChangeClip(gameObj, "Music/Battle1",MusicVolume/2);
                break;
            case "Battle2":
                ChangeClip(gameObj, "Music/Battle2",MusicVolume/2);
                break;
            case "Micro":
                ChangeClip(gameObj, "Music/City",MusicVolume);
                break;
            case "Small":
                ChangeClip(gameObj, "Music/City",MusicVolume);
                break;
            case "Middle":
                ChangeClip(gameObj, "Music/City",MusicVolume);
                break;
            case "Big":
                ChangeClip(gameObj, "Music/City",MusicVolume);
                break;
            case "SearchPoint":
                ChangeClip(gameObj, "Music/SearchPoint",MusicVolume);
                break;
            case "DangerArea":
                ChangeClip(gameObj, "Music/DangerArea",MusicVolume);
                break;
            case "DangerArea2":
                ChangeClip(gameObj, "Music/DangerArea2",MusicVolume);
                break;
            // Factory, Shop and Library keep whatever music is already playing.
            case "Factory":
                break;
            case "Shop":
                break;
            case "Library":
                break;
            // Any other tag, including the terrain tags and the empty tag, plays the wasteland
            // track.
            default:
                ChangeClip(gameObj, "Music/Wasteland", MusicVolume, true);
                break;
        }
    }

    /// <summary>
    /// Always requests the event bar track with a 0.2 second fade. It also sets the flag that makes
    /// SetMusic stand aside until NewEventUI closes.
    /// </summary>
    public void PlayEventMusic(string clip)
    {
        PlayEventSound = true;
        ChangeClip("MainMusic","EventMusic/Bar",0.2f);
    }

    /// <summary>
    /// Sets three layered sources every frame without fading. The base volume is auto speed divided
    /// by 40 (a speed of 20 gives 0.5), or 0 while the game timer is stopped. Danger is DangerValue
    /// divided by 20 and capped at 0.5 (a value of 6 gives 0.3). Infection is the result minus 20,
    /// divided by 30 (a result of 35 gives 0.5).
    /// </summary>
    public void SetState()
    {
       var autoTime =  (float)Data.Instance.Get<AutoData>("Default")._autoMain.Speed;
       transform.Find("StateSound").GetComponent<AudioSource>().volume =GameMgr.Get<IGameTimer>().IsStop?0:autoTime/40;
       var danger = Data.Instance.Get<BattleData>("Default").DangerValue / 20f;
       float infect= GameMgr.Get<IStateSceneManager>().ParamsResult.GetInfectionValueResult()-20;
       danger=Mathf.Min(danger,0.5f);
       infect /= 30;
       transform.Find("StateSound/Danger").GetComponent<AudioSource>().volume = danger;
       transform.Find("StateSound/Infect").GetComponent<AudioSource>().volume = infect;
    }
    /// <summary>
    /// A per-source flag that stays true while a fade sequence runs on that child.
    /// </summary>
    Dictionary<string, bool> ChangingClip;
    /// <summary>
    /// gameObj names a child transform holding an AudioSource. clip is a path under Sound/ with one
    /// slash, or empty to silence the source. time is the length of each of the two fades.
    /// </summary>
    void ChangeClip(string gameObj,string clip,float time,bool isMusic=true)
    {
        AudioSource audio = transform.Find(gameObj).GetComponent<AudioSource>();
        AudioClip oldClip = audio.clip;
        if (isMusic)
        {
            // The volume is reset from the saved setting, or 1 if none is saved, on every call
            // before any early return.
            audio.volume = PlayerPrefs.HasKey("musicVolume") ? PlayerPrefs.GetFloat("musicVolume") : 1;
        }
        else
        {
            audio.volume = PlayerPrefs.HasKey("soundVolume") ? PlayerPrefs.GetFloat("soundVolume") : 1;
        }
        if (audio.clip != null)
        {
            // A clip counts as unchanged when the loaded clip's name equals the text after the
            // first slash, so Weather/WeatherRain matches a clip named WeatherRain. When no clip
            // is loaded, an empty request returns here.
            if (clip.Contains("/") && oldClip.name == clip.Split('/')[1])
            {
                return;
            }
        }
        else if (clip == "") return;
        
        // A request that arrives mid-fade is dropped. Because the setters run every frame, the
        // request repeats and is applied once the flag clears.
        if(ChangingClip[gameObj]) return;
        ChangingClip[gameObj] = true;
        // The source volume tweens down to 0.1 first, and the swap happens when that tween
        // completes.
        audio.DOFade(0.1f, time).OnComplete(() =>
        {
            audio.Stop();
            if (clip =="")
            {
                audio.clip = null;
                // Clearing sets the volume to 1 and releases the flag without fading back in.
                audio.volume = 1;
                ChangingClip[gameObj] = false;
               
                return;
            }
            audio.clip = Singleton<ResourceManager>.Instance.Load<AudioClip>("Sound/" + clip, false);
            // Playback starts at a random whole second from 5 to 19, because the int overload of
            // Random.Range excludes its maximum.
            audio.time = Random.Range(5, 20);
            audio.Play();
            // Fades up to a volume of 1, not the saved setting, and releases the flag only when
            // this fade ends.
            audio.DOFade(1, time).OnComplete(
                () =>
                {
                    ChangingClip[gameObj] = false;
                });
        });
    }

   

}
