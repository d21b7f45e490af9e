/*
 * Road-building screen built on the map UI base. On display it runs the base setup, stretches the
 * DragMap button image over the whole screen, records the current city id when the city manager
 * reports one, and enters SelectRoadState when no state is active. It also wires buttons that move
 * the info panel between the left and right anchors and that open a help dialog, and it hides the
 * Debug button.
 */
using App.Common;
using DG.Tweening;
using IxraTor.Components;
using IxraTor.Core;
using IxraTor.Meta;
using IxraTor.SDK;
using IxraTor.Utilities;
using Rocks.File.MapAsset;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
///     路线建设界面
/// </summary>
public class RoadBuildUI : NewMapUIBase
{
    public MapTrigger editingRoad;

    public int cityId;

    //吸附长度/角度
    public float lineAbsorbDis = 50f;
    public float safeAngle = 20f;

    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        //拖动地图的按钮在预制体中铺满屏幕：点在地图上即选中它
        Image dragMap = this.Get<Button>("DragMap").GetComponent<Image>();
        dragMap.rectTransform.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
        dragMap.rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);

        if(GameMgr.Get<ICityManager>().TryGetCurrent(out CityData city))
        {
            // Without a current city, cityId keeps its previous value.
            this.cityId = city.CityId;
        }

        // OnClose in the base clears the state, so every display after a close starts again in
        // SelectRoadState.
        if (this._currentState == null)
        {
            //初始化到正常状态
            this.ChangeTo<SelectRoadState>();
        }

        Utils.SetListener(this.Get<Button>("ShowLeft").onClick, () =>
        {
           this.Get<RectTransform>("InfoPanel").SetParent(this.Get<Transform>("LeftAnchor"));
           // Zero offsets put the panel's edges on its anchors inside the new parent; only the
           // button for the other side stays visible.
           this.Get<RectTransform>("InfoPanel").offsetMin = Vector2.zero;
           this.Get<RectTransform>("InfoPanel").offsetMax = Vector2.zero;
           this.Get<Button>("ShowLeft").gameObject.SetActive(false);
           this.Get<Button>("ShowRight").gameObject.SetActive(true);
        });
        Utils.SetListener(this.Get<Button>("ShowRight").onClick, () =>
        {
            this.Get<RectTransform>("InfoPanel").SetParent(this.Get<Transform>("RightAnchor"));
            this.Get<RectTransform>("InfoPanel").offsetMin = Vector2.zero;
            this.Get<RectTransform>("InfoPanel").offsetMax = Vector2.zero;
            this.Get<Button>("ShowLeft").gameObject.SetActive(true);
            this.Get<Button>("ShowRight").gameObject.SetActive(false);
        });

        Utils.SetListener(this.Get<Button>("Question").onClick, () =>
        {
            MonoSingleton<UIManager>.Instance.Open("DialogBigWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("RoadBuildUI_Hint"), null, -1));
        });

        this.Get<Button>("Debug").gameObject.SetActive(false);
    }
}
