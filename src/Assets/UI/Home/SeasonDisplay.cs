/*
 * A season badge whose image follows IWeatherManager's current season every LateUpdate. On click
 * it shows a detail panel with the localized season name for two seconds. Child objects are looked
 * up by path on every property access rather than cached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IxraTor.Const;
using UnityEngine.UI;
using UnityEngine.Events;
using App.Common;
using IxraTor.Utilities;

public class SeasonDisplay : MonoBehaviour
{
    public Sprite SpringImg;
    public Sprite SummerImg;
    public Sprite FallImg;
    public Sprite WinterImg;
    /// <summary>
    /// Each property access repeats GetComponent or transform.Find, so a missing child makes every
    /// use of that property fail.
    /// </summary>
    Button Btn { get { return GetComponent<Button>(); } }
    Image Img { get { return transform.Find("SeasonImg").GetComponent<Image>(); } }
    GameObject SeasonDetail { get { return transform.Find("SeasonDetail").gameObject; } }
    Text SeasonText { get { return transform.Find("SeasonDetail/Panel/Image/SeasonText").GetComponent<Text>(); } }

    /// <summary>
    /// Deactivating the object stops a running ShowDetail coroutine. Hiding the panel on enable
    /// keeps it from reappearing stuck open.
    /// </summary>
    private void OnEnable()
    {
        SetSeasonButton();
        SeasonDetail.SetActive(false);
    }


    void LateUpdate()
    {
        UpdateSeasonImage();
    }
    void UpdateSeasonImage()
    {
        // A season string other than the four cases leaves the current sprite unchanged.
        switch (GameMgr.Get<IWeatherManager>().GetCurSeason())
        {
            case "Spring":
                Img.sprite = SpringImg;
                break;
            case "Summer":
                Img.sprite = SummerImg;
                break;
            case "Fall":
                Img.sprite = FallImg;
                break;
            case "Winter":
                Img.sprite = WinterImg;
                break;
        }
    }
    void SetSeasonButton()
    {
        Utils.SetListener(Btn.onClick, () => OpenDetailPlot());
    }
    public void OpenDetailPlot()
    {
        // Clicks are ignored while the panel is visible, so only one ShowDetail coroutine runs at
        // a time.
        if (SeasonDetail.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(ShowDetail());
    }
    public IEnumerator ShowDetail()
    {
        SeasonDetail.SetActive(true);
        // The season string is also the row key in the Description table. Its Name is formatted
        // into the MainUIScript_Season text.
        SeasonText.text = Singleton<Localization>.Instance
        .Format("MainUIScript_Season", MonoSingleton<Data>.Instance.TableAgent.GetString("Description", GameMgr.Get<IWeatherManager>().GetCurSeason(), "Name"));
        yield return new WaitForSeconds(2f);
        SeasonDetail.SetActive(false);
    }
}
