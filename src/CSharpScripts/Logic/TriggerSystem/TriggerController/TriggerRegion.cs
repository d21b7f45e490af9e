/*
 * Pushes named integer parameters into the scene state while the player is inside a region. Enter
 * sets each Infos entry under the source key "Trigger" plus the trigger id. While the player
 * stays, every 10 game minutes each base entry that has a matching "Bias" entry is set again with
 * a random offset. Exit removes all the entries under the same key. GetDescription turns the same
 * Infos list into a localized tooltip, and it lists CanHunt, CanCollect and CanFishing ids
 * separately, hiding the ones that are not unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using App.Common;
using IxraTor.Utilities;
using UnityEngine;

[System.Serializable]
public class HeapKeyValue
{
    public string Name;
    public int Value;
}

[System.Serializable]
[EditorName("参数区域")]
public class TriggerRegion : MapTriggerController
{
    [Header("预设名")] [SerializeField] public string AppearanceName = "InfectedArea";

    [Header("名称")] [SerializeField] public string Name = "";

    [Header("请务必手动填写ID！")] [SerializeField] public int RegionID = -1;

    /// <summary>
    /// A plain name is a parameter, and name plus "Bias" gives that parameter's random range.
    /// Numbered names such as CanHunt0 and CanHunt1 list ids for the tooltip.
    /// </summary>
    [SerializeField] public List<HeapKeyValue> Infos = new List<HeapKeyValue>();

    [Header("禁止入内")] [SerializeField] public bool Block = false;

    [Header("优先级，更高优先级会覆盖低优先级结果")] [SerializeField] public int Order;
    [Header("是否被禁用")] [SerializeField] public bool Disabled;

    /// <summary>
    /// Its Id builds the source key, and that same key goes to SetParams and RemoveParams, so each
    /// exit pairs with this region's enter.
    /// </summary>
    private MapTrigger _trigger;
    private const int BiasUpdateTime = 10;

    public override System.Type GetViewType()
    {
        return typeof(ValueRangeView);
    }

    public override void OnInit(MapSystem.MapCentext context, MapTrigger trigger)
    {
        base.OnInit(context, trigger);
        AddPlayerListener(TriggerAction.OnEnter, OnEnter);
        AddPlayerListener(TriggerAction.OnStay, OnStay);
        AddPlayerListener(TriggerAction.OnExit, OnExit);
        _trigger = trigger;
    }


    protected void OnEnter(MapSystem.MapCentext arg1, MapRunner arg2)
    {
        for (int i = 0; i < Infos.Count; i++)
        {
            GameMgr.Get<IStateSceneManager>()
                .SetParams(Infos[i].Name, Infos[i].Value, "Trigger" + _trigger.Id);
        }
    }


    protected void OnStay(MapSystem.MapCentext arg1, MapRunner arg2)
    {
        // Only stay callbacks at an exact multiple of 10 game minutes do work. For example, 120
        // passes and 125 returns here.
        if (GameMgr.Get<IGameTimer>().GetNow().TotalMinutes % BiasUpdateTime != 0)
        {
            return;
        }

        for (int i = 0; i < Infos.Count; i++)
        {
            if (!Infos[i].Name.EndsWith("Bias"))
            {
                // For example, Power=100 with PowerBias=5 uses Random.Range(-5, 6). Its upper
                // bound is exclusive, so the result is 95 to 105. Entries without a Bias partner
                // keep the value set on enter.
                var bias = Infos.Find(v => { return v.Name == Infos[i].Name + "Bias"; });
                if (bias != null)
                {
                    GameMgr.Get<IStateSceneManager>().SetParams(Infos[i].Name,
                        Infos[i].Value + UnityEngine.Random.Range(-bias.Value, bias.Value + 1),
                        "Trigger" + _trigger.Id);
                }
            }
        }
    }

    protected void OnExit(MapSystem.MapCentext arg1, MapRunner arg2)
    {
        for (int i = 0; i < Infos.Count; i++)
        {
            GameMgr.Get<IStateSceneManager>()
                .RemoveParams(Infos[i].Name, "Trigger" + _trigger.Id);
        }
    }

    public override string GetDescription()
    {
        StringBuilder stringBuilder = new();
        // Entries whose names contain these words stay out of the main list and are shown by id in
        // the loop below.
        string[] sensitiveParams = new string[]
        {
            "CanHunt",
            "CanCollect",
            "CanFishing",
        };
        if (Block)
        {
            stringBuilder.Append("TCity_Block".Local());
            stringBuilder.Append("\n");
        }
        if (Infos.Count > 0)
        {
            for (int i = 0; i < Infos.Count; i++)
            {
                if (!Infos[i].Name.Contains("Bias") &&
                    !sensitiveParams.Contains((e) => { return Infos[i].Name.Contains(e); }))
                {
                    Data.Instance.Translate(Infos[i].Name, out string value);
                    if (Infos[i].Name == "IV")
                    {
                        stringBuilder.Append(value);
                        stringBuilder.Append("：");
                        stringBuilder.Append(Infos[i].Value);
                    }
                    else if (Infos[i].Name == "TemperatureEffect")
                    {
                        stringBuilder.Append(value);
                        stringBuilder.Append("：");
                        stringBuilder.Append(Infos[i].Value);
                    }
                    else if (Infos[i].Name == "PowerPlus")
                    {
                        stringBuilder.Append(value);
                        stringBuilder.Append("：");
                        // PowerPlus is shown halved with one decimal; a value of 3 shows as 1.5.
                        stringBuilder.Append((Infos[i].Value / 2.0f).ToString("0.0"));
                    }
                    else if (Infos[i].Name == "Power")
                    {
                        // Power's value is shown only when there is no PowerPlus entry.
                        if (!Infos.Contains(info => info.Name == "PowerPlus"))
                        {
                            stringBuilder.Append(value);
                            stringBuilder.Append("：");
                            stringBuilder.Append(Infos[i].Value);
                        }
                    }
                    else
                    {
                        stringBuilder.Append(value);
                    }

                    // A skipped last entry can leave a trailing newline, and the Trim at the end
                    // removes it.
                    if (i < Infos.Count - 1)
                    {
                        stringBuilder.Append("\n");
                    }
                }
            }

            foreach (var str in sensitiveParams)
            {
                List<int> ids = new List<int>();
                int id = 0;
                HeapKeyValue info;
                // This collects ids from consecutively numbered entries and stops at the first
                // gap. With CanHunt0 and CanHunt2, only CanHunt0's value is read.
                while ((info = Infos.Find((e) => { return e.Name == str + id; })) != null)
                {
                    ids.Add(info.Value);
                    id++;
                }

                if (ids.Count > 0)
                {
                    stringBuilder.Append("\n");
                    Data.Instance.Translate(str, out var name);
                    stringBuilder.Append(name);
                    for (var j = 0; j < ids.Count; j++)
                    {
                        if (j != 0)
                        {
                            stringBuilder.Append("Common_Comma".Local());
                        }

                        // Ids that the area item manager reports as locked for this region's Name
                        // are shown as ???.
                        if (GameMgr.Get<IAreaItemManager>().Unlocked(Name, str, ids[j]))
                        {
                            Data.Instance.Translate("{0}".Format(ids[j]), out var hunt);
                            stringBuilder.Append(hunt);
                        }
                        else
                        {
                            stringBuilder.Append("???");
                        }
                    }
                }
            }
        }

        // Trim drops the leading newline that can come from a Block-only or sensitive-only
        // description.
        return stringBuilder.ToString().Trim();
    }

    public override string GetName(string name)
    {
        return Name;
    }

    public override string GetRegionType()
    {
        return AppearanceName;
    }
}
