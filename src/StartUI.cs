/*
 * Builds and drives the start menu, and applies the saved display, audio and language settings
 * when it opens. OnDisplay looks up every child object, wires the menu, resolution and language
 * buttons, then runs ForceSet, RgstSet and RgstLanguage before hiding optional panels. RgstSet
 * calls ForceSetResolution, which reads display 0's size into the MaxResolution fields.
 * ForceWindowed and GetSmallerWidth depend on those fields, so that call must come first.
 * SetResolutionFunc applies a size and stores it in PlayerPrefs, and ForceSetResolution reads it
 * back the next time the menu opens.
 */
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using App.Common;
using App.Common.Debugger;
using UnityEngine.SceneManagement;

public class StartUI : UIBase
{
    public override int UILayer
    {
        get { return 4; }
    }
    
    /// <summary>
    /// Placeholder sizes that ForceSetResolution overwrites with display 0's real size.
    /// ForceWindowed and GetSmallerWidth read these fields.
    /// </summary>
    private int MaxResolutionWidth = 1920;
    private int MaxResolutionHeight = 1080;
    /// <summary>
    /// Mode used only for the first-run resolution, when no saved size exists. It is Windowed when
    /// the screen is not about 16:9, otherwise MaximizedWindow.
    /// </summary>
    private FullScreenMode scmode = FullScreenMode.Windowed;
    /// <summary>
    /// Current fullscreen choice. Each resolution button reads it at click time, so ticking the
    /// toggle affects only later clicks.
    /// </summary>
    private bool IsFullScerren = false;
    public override void OnDisplay(object args)
    {
        // Must run first, because every _gos and Get lookup below depends on the collected
        // objects.
        CollectObject();
        _gos["StartPannel"].transform.Find("Start").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["StartPannel"].transform.Find("Start").GetComponent<Button>().onClick.AddListener(_Start);

        _gos["StartPannel"].transform.Find("Load").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["StartPannel"].transform.Find("Load").GetComponent<Button>().onClick.AddListener(_Load);

        _gos["StartPannel"].transform.Find("Archive").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["StartPannel"].transform.Find("Archive").GetComponent<Button>().onClick.AddListener(_Archive);

        _gos["StartPannel"].transform.Find("End").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["StartPannel"].transform.Find("End").GetComponent<Button>().onClick.AddListener(_End);

        _gos["StartPannel"].transform.Find("Thanks").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["StartPannel"].transform.Find("Thanks").GetComponent<Button>().onClick.AddListener(_Thanks);

        _gos["StartPannel"].transform.Find("Set").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["StartPannel"].transform.Find("Set").GetComponent<Button>().onClick.AddListener(_Set);
        _gos["StartPannel"].transform.Find("Mod").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["StartPannel"].transform.Find("Mod").GetComponent<Button>().onClick.AddListener(_Mod);

        _gos["Pannel2"].transform.Find("EventBtn").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Pannel2"].transform.Find("EventBtn").GetComponent<Button>().onClick.AddListener(_Event);
        _gos["Pannel2"].transform.Find("EventBtn1").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Pannel2"].transform.Find("EventBtn1").GetComponent<Button>().onClick.AddListener(_Event1);
        _gos["Pannel2"].transform.Find("EventBtn2").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Pannel2"].transform.Find("EventBtn2").GetComponent<Button>().onClick.AddListener(_Event2);
        _gos["Pannel2"].transform.Find("EventBtn3").GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Pannel2"].transform.Find("EventBtn3").GetComponent<Button>().onClick.AddListener(_Event3);

        _gos["Help"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Help"].GetComponent<Button>().onClick.AddListener(Help);
        Utils.SetListener(Get<Button>("Language").onClick, _Language);
        // Settings run before base.OnDisplay. RgstSet must run before the toggle is synced,
        // because it fixes IsFullScerren through ForceSetResolution.
        ForceSet();
        RgstSet();
        RgstLanguage();
        base.OnDisplay(args);
        // These objects are hidden after their handlers are bound, so turning one back on needs
        // only SetActive(true).
        _gos["Pannel2"].SetActive(false);
        _gos["GroupInfo"].SetActive(false);
        _gos["StartPannel"].transform.Find("Mod").gameObject.SetActive(false);
        _gos["StartPannel"].transform.Find("Thanks").gameObject.SetActive(false);
        Get<Button>("Help").gameObject.SetActive(false);

    }
    void _Language()
    {
        _gos["SetLanguage"].SetActive(true);
    }
    void _Start()
    {
        UIManager.Instance.Open("ScreenUI", 4, "", null);
    }

    void _Load()
    {
      
        UIManager.Instance.Open("SavedataPanelUI",2,"",false);
    }
    void _Archive()
    {
        UIManager.Instance.Open("ArchivementPanel", 2, "", false);
    }
    void _Mod()
    {
        // Shows a warning dialog, and the mod screen opens only from its confirm callback.
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                        "Common_Inform",
                        Singleton<Localization>.Instance.GetText("StartUI_Warning"),
                        null,
                        "Common_Confirm", () =>
                        {
                            UIManager.Instance.Open("ModUI", 2, "", null);
                        }, -1)
                  );
    }
    void Help()
    {
        Application.OpenURL("https://wiki.example/wastelandExpress/");
    }

    /// <summary>
    /// Each of the four Pannel2 handlers opens a fixed external page in the system browser.
    /// </summary>
    void _Event()
    {
        Application.OpenURL("https://store.steampowered.com/news/app/1831250/view/3817424410891155125");
    }
    void _Event1()
    {
        Application.OpenURL("https://docs.qq.com/sheet/DUHVJeXlDdVhYa3Bt?tab=BB08J2");
    }
    void _Event2()
    {
        Application.OpenURL("https://docs.qq.com/sheet/DUGVBV25mRGNrYWdj?tab=BB08J2");
    }
    void _Event3()
    {
        Application.OpenURL("https://docs.qq.com/doc/DUERMbmJ6S2ZQcFhi");
    }
    void _End()
    {
        Application.Quit();
    }
    void _Thanks()
    {
        UIManager.Instance.Open("ThanksUI",0,"",null);
    }
    void _Set()
    {
        UIManager.Instance.Open("SetResolutionWindow",2,"",null);
    }
    private void LateUpdate()
    {
    }
    void RgstSet()
    {
        // Resolves the display size and applies the saved or default resolution before any buttons
        // are bound.
        ForceSetResolution();
        _gos["SetWindow"].SetActive(false);
        // The 2560x1440 option is offered only when display 0 is at least 2560 pixels wide.
        // Otherwise its object is hidden.
        if (Display.displays[0].systemWidth >= 2560)
        {
            Get<Button>("Set_2560_1440").onClick.RemoveAllListeners();
            Get<Button>("Set_2560_1440").onClick.AddListener(() => { SetResolutionFunc(2560, 1440, IsFullScerren); });
        }
        else
        {
            _gos["Set_2560_1440"].SetActive(false);
        }
        Get<Button>("Set_1920_1080").onClick.RemoveAllListeners();
        Get<Button>("Set_1920_1080").onClick.AddListener(() => { SetResolutionFunc(1920, 1080, IsFullScerren); });

        Get<Button>("Set_1600_900").onClick.RemoveAllListeners();
        Get<Button>("Set_1600_900").onClick.AddListener(() => { SetResolutionFunc(1600 , 900, IsFullScerren); });

        Get<Button>("Set_1280_720").onClick.RemoveAllListeners();
        Get<Button>("Set_1280_720").onClick.AddListener(() => { SetResolutionFunc(1280, 720, IsFullScerren); });

        Get<Button>("Set_854_480").onClick.RemoveAllListeners();
        Get<Button>("Set_854_480").onClick.AddListener(() => { SetResolutionFunc(854, 480, IsFullScerren); });


        // Syncs the toggle to the value ForceSetResolution just computed.
        Get<Toggle>("FullScreen").isOn = IsFullScerren;
        Get<Toggle>("FullScreen").onValueChanged.RemoveAllListeners();
        Get<Toggle>("FullScreen").onValueChanged.AddListener(ToggleChange);
        Get<Button>("ExitSet").onClick.RemoveAllListeners();
        Get<Button>("ExitSet").onClick.AddListener(() => { _gos["SetWindow"].SetActive(false); });

    }
    void RgstLanguage()
    {
        // Closes the picker and relabels the current language. Because a language click calls this
        // method again, the list entries are redrawn in the newly chosen language.
        _gos["SetLanguage"].SetActive(false);
        Get<Text>("LanguageText").text = Singleton<Localization>.Instance.GetText(Singleton<Localization>.Instance.Language);
        // Visits as many children of SetLanguageList as there are languages, and sets each child's
        // caption and click handler from the entry at the same index.
        Utils.IteratorChild(Get<Transform>("SetLanguageList"), Singleton<Localization>.Instance.Languages.Length,
            (i, child) =>
            {
                // Copied into a local so each click lambda keeps its own language key.
                var key = Singleton<Localization>.Instance.Languages[i];
                child.Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText(key);
                Utils.SetListener(child.GetComponent<Button>().onClick, () => { Singleton<Localization>.Instance.Language = key;
                    Get<Text>("LanguageText").text = Singleton<Localization>.Instance.GetText(key);
                    RgstLanguage();

                });
            });
        Utils.SetListener(Get<Button>("ExitLan").onClick, () => { _gos["SetLanguage"].SetActive(false);});
    }
    void SetResolutionFunc(int Width, int Length, bool IsFullScerren)
    {
        // These locals hide the fields, so clamping always uses the live display size.
        int MaxResolutionWidth = Display.displays[0].systemWidth;
        int MaxResolutionHeight = Display.displays[0].systemHeight;
        Debug.Log(MaxResolutionWidth)
            ;
        Debug.Log(MaxResolutionHeight)
            ;
        // A size larger than the display is replaced by the largest 16:9 size that fits. For a
        // 2560x1080 display and a 2560x1440 request, the ratio 2.37 is wider than 16:9, so Length
        // is 1080 and Width is (1080/9)*16 = 1920. Integer division can shave pixels: on 1366x768
        // the ratio is 1.7786, which gives (768/9)*16 = 85*16 = 1360.
        if ((Width> MaxResolutionWidth) || (Length> MaxResolutionHeight))
        {
            if ((float)MaxResolutionWidth / (float)MaxResolutionHeight > 1.7777778f)
            {
                Length = MaxResolutionHeight;
                Width = (MaxResolutionHeight / 9) * 16;
            }
            else
            {
                Width = MaxResolutionWidth;
                Length = (MaxResolutionWidth / 16) * 9;
            }
        }
        ObjectPool.DestroyAllPooled();
        // Fullscreen here means a maximized window, not exclusive mode.
        Screen.SetResolution(Width, Length, IsFullScerren ? FullScreenMode.MaximizedWindow : FullScreenMode.Windowed);
        // Saved so ForceSetResolution can restore this size the next time the menu opens.
        PlayerPrefs.SetInt("Width", Width);
        PlayerPrefs.SetInt("Length", Length);
        PlayerPrefs.SetInt("IsFullScerren", (IsFullScerren?1:0));


    }

    void ToggleChange(bool value)
    {
        // On a screen that is not about 16:9, turning fullscreen on is refused. Setting isOn back
        // to false raises this handler again with false, which then stores false in IsFullScerren.
        if (ForceWindowed())
        {
            if(value == true)
            {
                UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                        "Common_Inform",
                        Singleton<Localization>.Instance.GetText("StartUI_CantFullScreen"),
                        null,-1)
                  );
                Get<Toggle>("FullScreen").isOn = false;
                return ;
            }
            
        }
        IsFullScerren = value;
        
    }
    void ForceSetResolution()
    {

        MaxResolutionWidth = Display.displays[0].systemWidth;
        MaxResolutionHeight = Display.displays[0].systemHeight;
        scmode = ForceWindowed() ? FullScreenMode.Windowed : FullScreenMode.MaximizedWindow;
        // Fullscreen is on for a near-16:9 screen if this is the first run (no saved Width) or the
        // saved flag is 1.
        IsFullScerren = !ForceWindowed() && (!PlayerPrefs.HasKey("Width") || PlayerPrefs.GetInt("IsFullScerren", 0) == 1);
        // With more than one monitor attached, display 0 is activated.
        if (Display.displays.Length > 1)
            Display.displays[0].Activate();
        if (PlayerPrefs.HasKey("Width")) {
            SetResolutionFunc(PlayerPrefs.GetInt("Width",1920), PlayerPrefs.GetInt("Length",1080), PlayerPrefs.GetInt("IsFullScerren", 0) == 1);
        }
        else
        {
            ObjectPool.DestroyAllPooled();
            // First-run size is a 16:9 window (height = width * 0.5625). For a 1920x1080 screen,
            // IsFullScerren is true, so the size is 1920x1080 maximized. For a 1920x1200 screen
            // the mode is forced windowed, so the width steps down to 1600 and the size is
            // 1600x900.
            Screen.SetResolution(GetSmallerWidth(MaxResolutionWidth), (int)(GetSmallerWidth(MaxResolutionWidth) * .5625f), scmode);
        }
    }
    void ForceSet()
    {
        // Each volume key is defaulted to 1 only when absent, so saved values survive. Only
        // "volume" is applied to the listener here.
        if (!PlayerPrefs.HasKey("volume"))
        {
            PlayerPrefs.SetFloat("volume",1);
        }

        AudioListener.volume = PlayerPrefs.GetFloat("volume");
        if (!PlayerPrefs.HasKey("soundVolume"))
        {
            PlayerPrefs.SetFloat("soundVolume",1);
        }

        if (!PlayerPrefs.HasKey("musicVolume"))
        {
            PlayerPrefs.SetFloat("musicVolume",1);
        }

        // Turns off keyboard and controller navigation in the UI and caps the frame rate at 60.
        FindObjectOfType<EventSystem>().sendNavigationEvents = false;
        Application.targetFrameRate = 60;
    }
    public bool ForceWindowed()
    {

        // Compares width/16 with height/9, and treats a difference of more than one unit as not
        // 16:9. For example, 1920x1080 gives 0 and 1366x768 gives 0.04, so both may go fullscreen.
        // 2560x1080 gives 40 and 1920x1200 gives -13.3, so both are forced windowed.
        var diff = ((float)MaxResolutionWidth / 16 - (float)MaxResolutionHeight / 9);
        return (diff > 1 || diff < -1);
    }

    int GetSmallerWidth(int MaxSource)
    {
        // In fullscreen the full display width is used. Otherwise it picks the largest preset
        // strictly below MaxSource, and falls back to 854.
        if (IsFullScerren) return MaxResolutionWidth;
        if (MaxSource > 1920)
            return 1920;
        else if (MaxSource > 1600) 
            return 1600;
        else if (MaxSource > 1280)
            return 1280;
        else
            return 854;



    }

    
}
