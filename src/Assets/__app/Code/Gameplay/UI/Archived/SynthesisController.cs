/*
 * Treats every key of the SynsMenu table as a recipe item ID and keeps the learned ones in the
 * saved SynthesisData. The item's Level, read from a table chosen by ID range, drives the rolls:
 * learning compares it with team intelligence, and crafting compares it with team craft. Equipment
 * quality rolls on team craft alone. Crafting adds the result but leaves material removal to a
 * separate SynthesisCost call. GetList builds the craft window's entries for one category,
 * optionally sorts them, and links each material to its own entry; the two jump helpers turn an
 * entry index into a scrollbar value.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;
using App.Common;

/// <summary>
/// 合成：配方（SynsMenu表，物品ID → 材料与分类）的学习，合成的成功率、品质与材料消耗，合成界面的列表与滚动位置
/// </summary>
public class SynthesisController : LogicModuleBase, ISynthesisController
{
    /// <summary>
    /// 开局就会的配方等级
    /// </summary>
    private const int InitMenuLevel = 2;

    private SynthesisData _data;

    public override void Init()
    {
        base.Init();
        // Starting recipes are added only when RegisterData returns false, so existing saved data
        // keeps its own recipe set.
        if (!RegisterData(out _data))
        {
            foreach (int id in AllMenus())
            {
                if (GetLevel(id) <= InitMenuLevel)
                {
                    _data.Menus.Add(id);
                }
            }
        }
    }

    #region 配方

    /// <summary>
    /// 所有配方（要合成的物品ID）
    /// </summary>
    private List<int> AllMenus()
    {
        // The table keys are read again on every call; int.Parse throws on a key that is not a
        // number.
        return Data.Instance.TableAgent.CollectKey1("SynsMenu").Select(int.Parse).ToList();
    }

    /// <summary>
    /// 物品所在的表（与合成界面相同）
    /// </summary>
    private string GetListName(int id)
    {
        // The boundaries are strict: 4998 is in Objects, 4999 in Parts, 8999 in Equip, and 10999
        // or higher in no table.
        if (id < 4999)
        {
            return "Objects";
        }
        if (id < 8999)
        {
            return "Parts";
        }
        if (id < 10999)
        {
            return "Equip";
        }
        return "";
    }

    /// <summary>
    /// 物品的推荐等级
    /// </summary>
    private int GetLevel(int id)
    {
        return Data.Instance.TableAgent.GetInt(GetListName(id), id.ToString(), "Level");
    }

    /// <summary>
    /// 是否会这个配方：1会，0不会
    /// </summary>
    public int HaveSynsMenu(string goodsID)
    {
        // A goodsID that does not parse gives 0.
        return int.TryParse(goodsID, out int id) && _data.Menus.Contains(id) ? 1 : 0;
    }

    public bool IsAllSynsMenu()
    {
        // Also gives true when the table has no recipes.
        return AllMenus().All(id => _data.Menus.Contains(id));
    }

    /// <summary>
    /// 随机学会一个还不会的配方
    /// </summary>
    public void GetRandomMenu()
    {
        List<int> unknown = AllMenus().Where(id => !_data.Menus.Contains(id)).ToList();
        if (unknown.Count == 0)
        {
            return;
        }
        // An int Random.Range excludes the upper bound, so the pick stays inside the unknown list;
        // the item's name then goes into an informational dialog.
        int id = unknown[Random.Range(0, unknown.Count)];
        _data.Menus.Add(id);
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
            "Common_Inform",
            Localization.Instance.Format("SynthesisController_GetRandomMenu", GameMgr.Get<IItemManager>().GetGoodsFromCsv(id).Name),
            null,
            "Common_Confirm",
            () => { },
            -1));
    }

    /// <summary>
    /// 学习成功率：团队智力高于推荐等级时更高
    /// </summary>
    public float GetLearnPercentage(int ID)
    {
        // Each point of team intelligence over the level adds 10: intelligence 8 against level 5
        // gives 80, while 0 against level 6 gives -10, which is clamped to 0. Nothing caps the
        // result at 100.
        return Mathf.Max(0, 50 + (GameMgr.Get<ITeamManager>().GetTeamIntelligence() - GetLevel(ID)) * 10);
    }

    /// <summary>
    /// 读书学习配方：按成功率学会；失败时记下读过的书，累计读过的书达到推荐等级时必定学会
    /// </summary>
    public bool LearnSynthesis(int id, float Percentage, int BookCount)
    {
        // A missing entry leaves read at 0 before the new books are added.
        _data.ReadBooks.TryGetValue(id, out int read);
        read += BookCount;
        // With level 3, one earlier book and BookCount 2, read becomes 3 and the recipe is learned
        // whatever the roll; the read > 0 check stops a level of 0 or less from granting it with
        // no books.
        if (Random.Range(0f, 100f) < Percentage || (read > 0 && read >= GetLevel(id)))
        {
            _data.Menus.Add(id);
            // The counter is cleared once the recipe is learned; on failure the sum is stored for
            // the next attempt.
            _data.ReadBooks.Remove(id);
            return true;
        }
        _data.ReadBooks[id] = read;
        return false;
    }

    #endregion

    #region 合成

    /// <summary>
    /// 合成成功率：团队手工等于推荐等级时为100，每差一级相差10
    /// </summary>
    public float GetPercentage(int ID, float Rate = 1f)
    {
        // The clamp applies before Rate: craft 4 against level 6 gives 80, and a Rate of 0.5 makes
        // it 40.
        return Mathf.Max(0, 100 + (GameMgr.Get<ITeamManager>().GetTeamCraft() - GetLevel(ID)) * 10) * Rate;
    }

    /// <summary>
    /// 合成cout个物品：按成功率判定，成功时得到物品，装备另有品质（PlusLevel：0普通，1精良，2传说）；材料由SynthesisCost扣除
    /// </summary>
    public bool CraftSynthesis(int id, int cout, float Percentage, out int PlusLevel)
    {
        PlusLevel = 0;
        // A Percentage of 100 or more passes every roll, and 0 or less fails every one; on failure
        // nothing is added and PlusLevel stays 0.
        if (Random.Range(0f, 100f) >= Percentage)
        {
            return false;
        }
        IItemManager itemManager = GameMgr.Get<IItemManager>();
        if (itemManager.GoodsIsEquip(id))
        {
            // Each equipment piece rolls its own quality and reads team craft again each time;
            // PlusLevel ends up holding the last piece's result.
            for (int i = 0; i < cout; i++)
            {
                itemManager.AddEquip(id, GetPlusLevel(GameMgr.Get<ITeamManager>().GetTeamCraft()), out PlusLevel);
            }
        }
        else
        {
            // Goods that are not equipment are added in one call with the full count.
            itemManager.AddGoods(id, cout);
        }
        return true;
    }

    /// <summary>
    /// 装备品质：团队手工越高越容易做出精良、传说
    /// </summary>
    private int GetPlusLevel(int teamCraft)
    {
        int plus = 0;
        // With craft 15 the first roll passes when Range(0, 50) lands under 15, about 30 percent,
        // and the second roll is not tried.
        if (teamCraft > 10 && Random.Range(0f, 50f) < teamCraft)
        {
            plus = 1;
        }
        // The second roll is independent and overrides the first: with craft 30, level 2 is
        // reached when Range(10, 100) lands under 30, about 22 percent.
        if (teamCraft > 20 && Random.Range(10f, 100f) < teamCraft)
        {
            plus = 2;
        }
        return plus;
    }

    /// <summary>
    /// 扣除合成材料
    /// </summary>
    public void SynthesisCost(int id, int cout)
    {
        GameMgr.Get<IItemManager>().DiscardGoods(id, cout);
    }

    #endregion

    #region 合成列表

    /// <summary>
    /// 某一分类的合成列表：每项的材料够不够、最多能合成几次、材料在列表中的位置；needWeight时会的、材料够的排在前面
    /// </summary>
    public List<SynthesisModel.SynWeightPositon> GetList(List<SynthesisModel.SynWeightPositon> synthesisModel, string Type, bool needWeight = true)
    {
        IItemManager itemManager = GameMgr.Get<IItemManager>();
        foreach (int id in AllMenus())
        {
            // SyType holds comma-separated categories and Type must equal one of them exactly, so
            // one recipe can appear under several categories.
            if (!Data.Instance.TableAgent.GetString("SynsMenu", id.ToString(), "SyType").Split(',').Contains(Type))
            {
                continue;
            }
            var model = new SynthesisModel.SynWeightPositon { YourGoods = itemManager.GetGoodsFromCsv(id) };
            foreach (SynthesisMaterial material in model.YourGoods.synthesisMaterial)
            {
                int have = itemManager.GetGoodsCout(material.Id);
                model.SynMarities.Add(new SynthesisModel.BoolSynMarities
                {
                    ID = material.Id,
                    Cout = material.Amount,
                    Can = have >= material.Amount,
                    maxCraftCount = material.Amount > 0 ? have / material.Amount : int.MaxValue
                });
            }
            // Entries are appended to the caller's list; when needWeight is true, a new sorted
            // list is returned and the caller's list keeps the unsorted order.
            synthesisModel.Add(model);
        }
        if (needWeight)
        {
            // Higher weight comes first, and ties fall back to ascending item ID so the order is
            // repeatable.
            synthesisModel = synthesisModel.OrderByDescending(GetWeight).ThenBy(m => m.YourGoods.ID).ToList();
        }
        for (int i = 0; i < synthesisModel.Count; i++)
        {
            // Positions are numbered after sorting so they match the returned order.
            synthesisModel[i].Position = i;
        }
        foreach (SynthesisModel.SynWeightPositon model in synthesisModel)
        {
            foreach (SynthesisModel.BoolSynMarities material in model.SynMarities)
            {
                // Points to the material's own recipe entry in this category; FindIndex gives -1
                // when that material is not listed here.
                material.JumpPosition = synthesisModel.FindIndex(m => m.YourGoods.ID == material.ID);
            }
        }
        return synthesisModel;
    }

    /// <summary>
    /// 排序权重：会的配方在前，其中材料齐全的更靠前
    /// </summary>
    private int GetWeight(SynthesisModel.SynWeightPositon model)
    {
        // Known and complete scores 3, known scores 2, unknown but complete scores 1, and anything
        // else 0; an item with no materials counts as complete.
        int weight = _data.Menus.Contains(model.YourGoods.ID) ? 2 : 0;
        if (model.SynMarities.All(m => m.Can))
        {
            weight++;
        }
        return weight;
    }

    /// <summary>
    /// 滚动到第positon项时滚动条的值；all为可滚动的项数，不足一屏时不动
    /// </summary>
    public float JumpTo(Scrollbar scrollbar, int positon, int all)
    {
        // With nothing to scroll, the current value is kept.
        if (all <= 0)
        {
            return scrollbar.value;
        }
        // Position 0 gives 1 and position all gives 0; position 3 of 10 gives 0.7, and positions
        // past all clamp to 0.
        return 1 - Mathf.Clamp01((float)positon / all);
    }

    /// <summary>
    /// 按格子高度计算滚动到第position项时滚动条的值
    /// </summary>
    public float JumpOverSector(float cellY, int cellCount, float ViewY, int position)
    {
        // Content height minus view height is the distance the list can scroll.
        float scrollable = cellY * cellCount - ViewY;
        if (scrollable <= 0)
        {
            // Everything fits in the view, so the value stays at 1.
            return 1;
        }
        // Twenty cells of 100 in a 500 view leave 1500 to scroll; position 3 gives 300 / 1500 =
        // 0.2, so the value is 0.8.
        return 1 - Mathf.Clamp01(cellY * position / scrollable);
    }

    #endregion
}
