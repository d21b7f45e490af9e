/*
 * Volume settings panel with three sliders: overall, music and sound. Each slider is backed by a
 * PlayerPrefs float key that defaults to 1.0 when missing. OnDisplay collects the UI objects and
 * wires the close button. It also sets each slider from its stored value and hooks a handler that
 * writes changes back. Each frame, Update redraws the three percentage labels and applies only the
 * overall volume to AudioListener.volume.
 */
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 音量设置面板
/// </summary>
public class SoundPanel : UIBase
{
    private Slider slider;
    private Slider musicSlider;
    private Slider soundSlider;
    private Text amount;
    private Text musicAmount;
    private Text soundAmount;

    public float volume
    {
        get
        {
            // First read stores the 1.0 default, so the key exists from then on.
            if (!PlayerPrefs.HasKey("volume"))
            {
                PlayerPrefs.SetFloat("volume", 1.0f);
            }
            return PlayerPrefs.GetFloat("volume");
        }
        set
        {
            PlayerPrefs.SetFloat("volume", value);
        }
    }

    public float soundVolume
    {
        get
        {
            if (!PlayerPrefs.HasKey("soundVolume"))
            {
                PlayerPrefs.SetFloat("soundVolume", 1.0f);
            }
            return PlayerPrefs.GetFloat("soundVolume");
        }
        set
        {
            PlayerPrefs.SetFloat("soundVolume", value);
        }
    }

    public float musicVolume
    {
        get
        {
            if (!PlayerPrefs.HasKey("musicVolume"))
            {
                PlayerPrefs.SetFloat("musicVolume", 1.0f);
            }
            return PlayerPrefs.GetFloat("musicVolume");
        }
        set
        {
            PlayerPrefs.SetFloat("musicVolume", value);
        }
    }

    public override void OnDisplay(object args)
    {
        // Objects are collected first so that _gos and Get can find the controls used below.
        CollectObject();
        base.OnDisplay(args);
        _gos["Close"].GetComponent<Button>().onClick.RemoveAllListeners();
        _gos["Close"].GetComponent<Button>().onClick.AddListener(
        delegate
        {
            UIManager.Instance.Close(this);
        });

        slider = _gos["Slider"].GetComponent<Slider>();
        musicSlider = Get<Slider>("MusicSlider");
        soundSlider = Get<Slider>("SoundSlider");
        amount = _gos["Amount"].GetComponent<Text>();
        musicAmount = Get<Text>("MusicAmount");
        soundAmount = Get<Text>("SoundAmount");

        // Each slider starts at its stored value. Listeners are then replaced, so showing the
        // panel again does not stack handlers.
        slider.value = volume;
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(ValueChanged);

        musicSlider.value = musicVolume;
        musicSlider.onValueChanged.RemoveAllListeners();
        musicSlider.onValueChanged.AddListener(musicVolumeChange);

        soundSlider.value = soundVolume;
        soundSlider.onValueChanged.RemoveAllListeners();
        soundSlider.onValueChanged.AddListener(soundVolumeChange);
    }

    /// <summary>
    /// 处理滑动条的滑动
    /// </summary>
    /// <param name="value">值</param>
    private void ValueChanged(float value)
    {
        volume = value;
    }

    private void musicVolumeChange(float value)
    {
        musicVolume = value;
    }

    private void soundVolumeChange(float value)
    {
        soundVolume = value;
    }


    private void Update()
    {
        UpdatePannel();
        // Applied every frame, so a slider change is heard by the next frame. Music and sound
        // volumes are only stored and shown here.
        AudioListener.volume = volume;
    }

    private void UpdatePannel()
    {
        // The "0" format rounds to a whole number: 0.756 becomes "76%".
        amount.text = (volume * 100.0f).ToString("0") + "%";
        musicAmount.text = (musicVolume * 100.0f).ToString("0") + "%";
        soundAmount.text = (soundVolume * 100.0f).ToString("0") + "%";
    }
}
