/*
 * City module that lists required morality values and describes them as colored rich text. The
 * color comes from comparing the team's current morality with the first entry only, while the text
 * lists every entry.
 */
using IxraTor.Utilities;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using XLua;

/// <summary>
///     道德值要求。
/// </summary>
[System.Serializable]
[EditorName("道德要求")]
public class MoralNeed : CityModule
{
    [EditorName("道德值要求")]
    public List<int> moralNeed;

    /// <summary>
    /// Copies each entry into a new list, so later changes to the argument do not affect this
    /// module.
    /// </summary>
    public MoralNeed(List<int> MoralNeed)
    {
        moralNeed = new List<int>();
        foreach (var need in MoralNeed)
        {
            moralNeed.Add(need);
        }
    }

    public MoralNeed()
    {
        
    }

    public override string GetDescription()
    {
        StringBuilder str = new StringBuilder();
        string fontColor = "";
        // Index 0 is read, so the list must hold at least one entry. For example, morality 50 with
        // [40, 60] gives green, because 60 is never checked.
        if (GameMgr.Get<ITeamManager>().GetTeamMorality() >= moralNeed[0])
            fontColor = "<color=#00FF29>";
        else
        {
            fontColor = "<color=#FF4F4A>";
        }
        str.Append(fontColor + "<size=25>" + Localization.Instance.GetText("TCity_MoralNeed") + "</size>" + "<size=20>");
        
        foreach (var i in moralNeed)
        {
            str.Append(i.ToString() + " ");
        }
        str.Append("</size></color>" + "\n");

        return str.ToString();
    }
}
