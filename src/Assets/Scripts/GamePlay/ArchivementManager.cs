/*
 * Unlocks achievements either through numeric rules checked every frame or through explicit calls
 * with an achievement ID. Init registers the per-round statistics and turns each still-locked
 * achievement's Func text into a Rule holding a reflected PlayerStatus field. Update reads that
 * field from the round or all-game statistics and unlocks the achievement once the target is
 * reached. Each unlock is saved at once through ArchivementMono and its rule dropped, so a tracked
 * achievement unlocks only once.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using IxraTor.Core;
using UnityEngine;

/// <summary>
/// 成就：记录本局统计，按成就表的规则（Func）或事件解锁成就，解锁的成就由ArchivementMono保存，跨局保留
/// 规则格式 "范围统计项:数值"（如RoundDistance:15000）：范围Round为本局统计，Total为所有游戏的统计；统计项为PlayerStatus的字段；达到数值时解锁
/// 规则为空的成就只由事件解锁
/// </summary>
public class ArchivementManager : LogicModuleBase, IArchivementManager
{
    private class Rule
    {
        public ArchivementMono.Archive Archive;
        /// <summary>
        /// True reads the round statistics, false the all-game statistics.
        /// </summary>
        public bool Round;
        public FieldInfo Field;
        public float Value;
    }

    private ArchivementRoundData _roundData;

    /// <summary>
    /// 还未解锁的有规则的成就
    /// </summary>
    private readonly List<Rule> _rules = new List<Rule>();

    public override void Init()
    {
        base.Init();
        RegisterData(out _roundData);
        foreach (ArchivementMono.Archive archive in ArchivementMono.Instance.archivementGlobalData.AllArchives.Values)
        {
            if (!archive.Unlock && TryParseRule(archive, out Rule rule))
            {
                _rules.Add(rule);
            }
        }
    }

    public override void Update()
    {
        base.Update();
        // Walks backwards so RemoveAt doesn't skip the rule after a removed one.
        for (int i = _rules.Count - 1; i >= 0; i--)
        {
            Rule rule = _rules[i];
            ArchivementMono.PlayerStatus status = rule.Round ? _roundData.PlayerRoundStatus : ArchivementMono.Instance.archivementGlobalData.PlayerStatus;
            // Convert.ToSingle lets the field be any numeric type; e.g. a Distance of 15200 meets
            // a target of 15000.
            if (System.Convert.ToSingle(rule.Field.GetValue(status)) >= rule.Value)
            {
                _rules.RemoveAt(i);
                Unlock(rule.Archive);
            }
        }
    }

    /// <summary>
    /// 游戏结束时保存所有游戏的统计
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        ArchivementMono.Instance.SaveArchiveData();
    }

    public ArchivementRoundData GetArchivementRoundData()
    {
        return _roundData;
    }

    /// <summary>
    /// 解锁成就（事件）：没有这个成就时返回false
    /// </summary>
    public bool TryUnlockArchive(string id)
    {
        if (!ArchivementMono.Instance.archivementGlobalData.AllArchives.TryGetValue(id, out ArchivementMono.Archive archive))
        {
            Debug.LogWarning("[ArchivementManager] 没有成就 " + id);
            return false;
        }
        // An already unlocked achievement is left alone and still counts as success; otherwise its
        // rule is removed so Update can't unlock it a second time.
        if (!archive.Unlock)
        {
            _rules.RemoveAll(rule => rule.Archive == archive);
            Unlock(archive);
        }
        return true;
    }

    /// <summary>
    /// 解锁、保存，并在主界面上展示
    /// </summary>
    private void Unlock(ArchivementMono.Archive archive)
    {
        archive.Unlock = true;
        ArchivementMono.Instance.SaveArchiveData();
        // The popup appears only if a MainUI exists and ArchivementMainUI is found; the unlock is
        // saved either way.
        MainUI mainUI = Object.FindObjectOfType<MainUI>();
        if (mainUI != null && UIManager.Instance.FindUI("ArchivementMainUI"))
        {
            mainUI.ShowArchive(archive.Key);
        }
    }

    private bool TryParseRule(ArchivementMono.Archive archive, out Rule rule)
    {
        rule = null;
        if (string.IsNullOrEmpty(archive.Func))
        {
            return false;
        }
        string[] parts = archive.Func.Split(':');
        bool round = parts[0].StartsWith("Round");
        bool total = parts[0].StartsWith("Total");
        // Both prefixes are five letters, hence Substring(5): "RoundDistance:15000" gives field
        // Distance, round statistics and target 15000.
        FieldInfo field = parts.Length == 2 && (round || total) ? typeof(ArchivementMono.PlayerStatus).GetField(parts[0].Substring(5)) : null;
        // A null field short-circuits past parts[1], so text without ':' is just reported. Bad
        // rules are never tracked, and such achievements unlock only through TryUnlockArchive. The
        // invariant culture makes '.' the decimal separator.
        if (field == null || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            Debug.LogError("[ArchivementManager] 成就规则错误 " + archive.Key + " " + archive.Func);
            return false;
        }
        rule = new Rule { Archive = archive, Round = round, Field = field, Value = value };
        return true;
    }
}
