/*
 * Fills the map description panel from a list of up to three strings passed as args: name, content
 * and closing note. Missing entries, or args that are not a List of string, leave the matching
 * text empty.
 */
using System.Collections.Generic;
using IxraTor.Core;
using IxraTor.Utilities;
using UnityEngine.UI;

/// <summary>
/// 地图说明：询问工具点到的城市、山脉或危险区的名字、介绍和补充说明（MapCalculation.Question的结果）
/// </summary>
public class MapDescription : UIBase
{
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        List<string> description = args as List<string> ?? new List<string>();
        Get<Text>("Name").text = description.Count > 0 ? description[0] : "";
        Get<Text>("Content").text = description.Count > 1 ? description[1] : "";
        Get<Text>("End").text = description.Count > 2 ? description[2] : "";
        Utils.SetListener(Get<Button>("Close").onClick, () => MonoSingleton<UIManager>.Instance.Close(this));
    }
}
