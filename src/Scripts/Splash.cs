/*
 * Fades a black overlay image from opaque to transparent, then closes its own UI window.
 */
using DG.Tweening;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;
using App.Common;

public class Splash : UIBase
{ private float ColorAlpha=1;

    private Image _image;
    public override void OnDisplay(object args)
    {
        CollectObject();
        _image = GetComponent<Image>();
        ColorAlpha = 1;
        ShowColor();
    }

    private void Update()
    {
        ShowColor();

    }

    /// <summary>
    /// Alpha drops by 2 per second, so starting from 1 it goes below zero after about 0.5 seconds,
    /// and then the window closes.
    /// </summary>
    void ShowColor()
    {
        if (ColorAlpha >= 0)
        {
            ColorAlpha -= Time.deltaTime * 2f;
            _image.GetComponent<Image>().color = new Color(0,0,0, ColorAlpha);
        }
        else
        {
            UIManager.Instance.Close(this);
        }
    }
}
