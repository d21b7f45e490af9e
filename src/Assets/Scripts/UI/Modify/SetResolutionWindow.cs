/*
 * Lets the player pick one of five fixed resolutions and toggle full screen, saving choices in
 * PlayerPrefs. OnDisplay reads the stored IsFullScerren flag, or asks StartUI.ForceWindowed for a
 * default when the key is absent. RgstSet then wires the buttons and the toggle. Each change
 * clears pooled objects before Screen.SetResolution and saves width, height and the flag. Toggling
 * reapplies the saved width with a 16:9 height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Const;
using IxraTor.Utilities;
using App.Common;

public class SetResolutionWindow : UIBase
{
    bool IsFullScreen;
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        if (PlayerPrefs.HasKey("IsFullScerren"))
        {
            IsFullScreen = PlayerPrefs.GetInt("IsFullScerren") == 1;
        }
        else
        {
            // With no saved flag, full screen is the inverse of ForceWindowed. This needs a
            // StartUI object present in the scene.
            IsFullScreen = !UnityEngine.Object.FindObjectOfType<StartUI>().ForceWindowed();
        }
        RgstSet();
    }
    void RgstSet()
    {
        // On a primary display narrower than 2560 (for example 1920), the 2560x1440 button is
        // hidden instead of wired.
        if (Display.displays[0].systemWidth < 2560)
        { _gos["Set_2560_1440"].SetActive(false); }
        else
        {
            this.Get<Button>("Set_2560_1440").onClick.RemoveAllListeners();
            this.Get<Button>("Set_2560_1440").onClick.AddListener(() =>
        {
            // Each lambda reads the IsFullScreen field at click time, so a later toggle change
            // applies to the next resolution picked.
            SetResolutionFunc(2560, 1440, IsFullScreen);
        });
        }
        this.Get<Button>("Set_1920_1080").onClick.RemoveAllListeners();
        this.Get<Button>("Set_1920_1080").onClick.AddListener(() =>
        {
            SetResolutionFunc(1920, 1080, IsFullScreen);
        });
        this.Get<Button>("Set_1600_900").onClick.RemoveAllListeners();
        this.Get<Button>("Set_1600_900").onClick.AddListener(() =>
        {
            SetResolutionFunc(1600, 900, IsFullScreen);
        });
        this.Get<Button>("Set_1280_720").onClick.RemoveAllListeners();
        this.Get<Button>("Set_1280_720").onClick.AddListener(() =>
        {
            SetResolutionFunc(1280, 720, IsFullScreen);
        });
        this.Get<Button>("Set_854_480").onClick.RemoveAllListeners();
        this.Get<Button>("Set_854_480").onClick.AddListener(() =>
        {
            SetResolutionFunc(854, 480, IsFullScreen);
        });
        this.Get<Toggle>("FullScreen").isOn = IsFullScreen;
        this.Get<Toggle>("FullScreen").onValueChanged.RemoveAllListeners();
        this.Get<Toggle>("FullScreen").onValueChanged.AddListener(ToggleChange);
        this.Get<Button>("ExitSet").onClick.RemoveAllListeners();
        this.Get<Button>("ExitSet").onClick.AddListener(() =>
        {
            UIManager.Instance.Close(this);
        });
    }
    /// <summary>
    /// Length is the height. It is saved under the Width and Length keys that ToggleChange reads
    /// back.
    /// </summary>
    void SetResolutionFunc(int Width, int Length, bool IsFullScreen)
    {
        ObjectPool.DestroyAllPooled();
        // Full screen maps to MaximizedWindow, not exclusive full screen.
        Screen.SetResolution(Width, Length, IsFullScreen ? FullScreenMode.MaximizedWindow : FullScreenMode.Windowed);
        PlayerPrefs.SetInt("Width", Width);
        PlayerPrefs.SetInt("Length", Length);
        PlayerPrefs.SetInt("IsFullScerren", IsFullScreen ? 1 : 0);
    }
    void ToggleChange(bool value)
    {
        IsFullScreen = value;
        PlayerPrefs.SetInt("IsFullScerren", IsFullScreen ? 1 : 0);
        // When no width has been saved, the primary display's current rendering width is used.
        int Width = PlayerPrefs.HasKey("Width") ? PlayerPrefs.GetInt("Width") : Display.displays[0].renderingWidth;

        // The height is derived as 16:9. For example, 1600 gives 1600/16*9 = 900, and 1366 gives
        // 768.375, truncated to 768.
        SetResolutionFunc(Width, (int)(Width / 16f * 9f), IsFullScreen);

    }
}
