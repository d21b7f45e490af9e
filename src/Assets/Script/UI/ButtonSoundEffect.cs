/*
 * Plays a sound effect through AudioControl each time the pointer is pressed on the UI object this
 * component sits on. The clip is chosen in the inspector from SoundsEnum.
 */
using IxraTor.Core;
using UnityEngine;
using UnityEngine.EventSystems;
// ReSharper disable once CheckNamespace

/// <summary>
/// 此类式通用的按钮点击音效挂载脚本
/// </summary>
public class ButtonSoundEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    public bool ManyTimes = false;
    /// <summary>
    /// The member names matter more than their numbers, because the name becomes the last part of
    /// the sound path.
    /// </summary>
    public enum SoundsEnum
    {
        ClickOpenHeavy = 0,
        ClickOpenSharp = 1,
        ClickOpen = 2,
        ClickAffect = 3,
        Switch =4
    }
    
    [SerializeField]
    private SoundsEnum ClipName;

    private bool IsAudioInactive;
    public void OnEnable()
    {
        IsAudioInactive = false;
    }

    private string[] ClickSounds = { "Effect/Button_neutrual", "Effect/Button_positive", "Effect/Button_negative" };

    public void OnPointerEnter(PointerEventData eventData)
    {
    }
    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!ManyTimes)
        {
            IsAudioInactive = false;
        }
        // String concatenation uses the enum's name, not its number, so ClickOpenSharp gives
        // "Effect/ClickOpenSharp". It plays at volume 1.
        AudioControl.Instance.PlaySound("Effect/" + ClipName, 1f);
    }
}
