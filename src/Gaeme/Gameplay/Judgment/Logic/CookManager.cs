/*
 * Turns a list of exactly five ingredient slots, where -1 marks an empty slot, into Food. It does
 * this either by matching a sorted recipe cache or by falling back to item id 16000, which is
 * counted as a food failure. Init loads or creates CookData holding learned recipe ids, then
 * builds the cache from the "Recipe" table, so it must run before any cooking call. Cook makes one
 * dish and CookAll makes repeated batches. Both advance the game timer, sum ingredient mass and
 * quality, count distinct tags, then dispatch a Cook hook whose willReturn flag decides whether
 * inventory is changed. GetRandomRecipe teaches an unlearned recipe, and GetPlusLevel rolls a
 * bonus level from team cook skill.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Core.Scene;
using IxraTor.Core;
using UnityEngine;
using UnityEngine.UI;
using CookingManager;
using IxraTor.Extensions;
using LuaExternCalls;
using App.Common;
using IxraTor.Utilities;

public class CookManager : LogicModuleBase, ICookManager
{
    /// <summary>
    /// Cook and CookAll only proceed when the slot list has exactly this many entries, empty slots
    /// included; any other length logs an error.
    /// </summary>
    public const int MaxIngredientCount = 5;
    /// <summary>
    /// Stays null until BuildRecipes runs in Init, so Cook, CookAll, GetRecipe and GetRandomRecipe
    /// all depend on Init having been called.
    /// </summary>
    List<Recipe> recipeCache = null;
    CookData _cookData;
    public CookData CookData { get { return _cookData; } }
    public override void Init()
    {
        base.Init();
        // When RegisterData returns false, _cookData gets a fresh empty recipe set; otherwise the
        // registered data is kept as it is.
        if (!RegisterData(out _cookData))
        {
            InitCookData();
        }
        BuildRecipes();
    }
    void InitCookData()
    {
        // A HashSet is used so that Add returns false for an already known id, which keeps the
        // recipe achievement counter from counting a recipe twice.
        _cookData.recipe = new HashSet<int>();
    }
    void BuildRecipes()
    {
        recipeCache = new List<Recipe>();
        // Table keys are strings parsed to int, so a non-numeric key throws FormatException. After
        // sorting, the cache order decides which recipe wins when several match, because both cook
        // methods take the first match.
        foreach (var key in Data.Instance.TableAgent.CollectKey1("Recipe"))
        {
            recipeCache.Add(new Recipe(int.Parse(key)));
        }
        recipeCache.Sort();
    }

    public List<Food> CookAll(List<int> ingredients, int count, bool learnRecipe = true)
    {
        var results = new List<Food>();
        var ingredientCost = new Dictionary<int, int>();

        // Counts filled slots, meaning ids other than -1. With none filled, an error is logged and
        // an empty list is returned.
        int nullCount = 0;
        foreach (var id in ingredients)
            if (id != -1) nullCount++;

        if (nullCount > 0)
        {
            if (ingredients.Count == MaxIngredientCount)
            {
                Food cookResult;
                Recipe recipe = null;
                Recipe.MatchData matchData = new Recipe.MatchData();
                foreach (var r in recipeCache)
                {
                    if (r.Match(ingredients, out matchData))
                    {
                        // The recipe is learned once, on the first match, no matter how many
                        // batches follow.
                        if (learnRecipe && CookData.recipe.Add(r.recipeID))
                        {
                            MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.Recipe++;
                        }
                        recipe = r;
                        break;
                    }
                }

                int count_varieties = 0;
                int food_weigh = 0;
                int food_quality = 0;
                // If any filled slot has negative quality, the whole sum of absolute values turns
                // negative. For example, qualities 3, -2 and 4 give 9 and then -9.
                int symbol = 1;
                var varietiesList = new List<string>();
                foreach (var ing in ingredients)
                {
                    if (ing != -1)
                    {
                        var items = GameMgr.Get<IItemManager>().GetGoodsFromCsv(ing);
                        // Mass and quality are rounded per ingredient before summing, so 1.4 plus
                        // 1.4 gives 2, not 3.
                        food_weigh += Mathf.RoundToInt(items.Characteristic["Mass"]);
                        var quality = Mathf.RoundToInt(items.Characteristic["Quality"]);
                        if (quality < 0) symbol = -1;

                        food_quality += Mathf.Abs(quality);

                        //统计食材种类数量
                        var varieties = Data.Instance.TableAgent.GetString("Objects", items.ID.ToString(), "Tag");
                        // Counts distinct Tag strings, so two slots with the same tag, or the same
                        // id twice, add only one variety.
                        if (!varietiesList.Contains(varieties))
                        {
                            varietiesList.Add(varieties);
                            count_varieties++;
                        }
                    }
                }
                food_quality *= symbol;
                // In this method the sound plays before the hook, even if a listener later sets
                // willReturn.
                AudioControl.Instance.PlaySound("Event/Cook", 1);

                {
                    if (recipe == null)
                    {
                        var _start = GameMgr.Get<IGameTimer>().GetNow();
                        // Ten minutes per requested batch are asked of the timer.
                        GameMgr.Get<IGameTimer>().StepMinute(10 * count, GameTimerFuncTag.OnlyNoDrive, true);
                        var _end = GameMgr.Get<IGameTimer>().GetNow();
                        var _time = _end - _start;
                        // The batch count comes from the time that actually passed. If count is 3
                        // but only 20 minutes elapse, _rc is 2. Because TotalMinutes is a double
                        // and the loop tests i < _rc, 25 minutes (2.5) still yields 3 batches.
                        var _rc = _time.TotalMinutes / 10;
                        for (int i = 0; i < _rc; i++)
                        {
                            cookResult = new Food(16000, 1);
                            cookResult.Characteristic["Plus"] = 0;
                            cookResult.Characteristic["Mass"] = food_weigh;
                            // Integer division truncates toward zero, so a quality of -10 becomes
                            // -3 and 10 becomes 3.
                            cookResult.Characteristic["Quality"] = food_quality / 3;
                            cookResult.Characteristic["Count"] = count_varieties;

                            MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.FoodFail++;
                            // Each batch consumes one unit per filled slot. An id placed in two
                            // slots over 2 batches costs 4 units.
                            foreach (var g in ingredients)
                            {
                                if (g != -1)
                                {
                                    if (ingredientCost.ContainsKey(g))
                                    {
                                        ingredientCost[g] += 1;
                                    }
                                    else
                                    {
                                        ingredientCost[g] = 1;
                                    }
                                }
                            }
                            results.Add(cookResult);
                        }
                    }
                    else
                    {
                        var _start = GameMgr.Get<IGameTimer>().GetNow();
                        GameMgr.Get<IGameTimer>().StepMinute(recipe.time * count, GameTimerFuncTag.OnlyNoDrive, true);
                        var _end = GameMgr.Get<IGameTimer>().GetNow();
                        var _time = _end - _start;
                        // Same scheme with the recipe's time. For example, a time of 15 and a
                        // count of 2 request 30 minutes, and 30 elapsed minutes give 2 batches.
                        var _rc = _time.TotalMinutes / recipe.time;

                        for (int i = 0; i < _rc; i++)
                        {
                            cookResult = new Food(recipe.result, 1);
                            cookResult.taste = recipe.taste;
                            // Plus is rolled separately for each batch, so dishes from one call
                            // can differ.
                            cookResult.Characteristic["Plus"] = GetPlusLevel(GameMgr.Get<ITeamManager>().GetTeamCook(), matchData.improveQuality);
                            cookResult.Characteristic["Mass"] = food_weigh;
                            cookResult.Characteristic["Quality"] = food_quality;
                            cookResult.Characteristic["Count"] = count_varieties;

                            foreach (var g in ingredients)
                            {
                                if (g != -1)
                                {
                                    if (ingredientCost.ContainsKey(g))
                                    {
                                        ingredientCost[g] += 1;
                                    }
                                    else
                                    {
                                        ingredientCost[g] = 1;
                                    }
                                }
                            }
                            results.Add(cookResult);
                        }
                    }

                    // Listeners see the ingredients and all results. If they set willReturn, the
                    // inventory is left untouched but the results are still returned.
                    var hookArg = new HookArg(HookType.Cook, ingredients, results);
                    MessageManager.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, hookArg);
                    if (!hookArg.willReturn)
                    {
                        foreach (var g in ingredientCost)
                            GameMgr.Get<IItemManager>().AddGoods(g.Key, -g.Value);
                        foreach (var g in results)
                            GameMgr.Get<IItemManager>().AddFood(g);
                    }
                    return results;
                }
            }
            else
            {
                Debug.LogError("食材数目不对");
            }
        }
        else
        {
            Debug.LogError("至少要一样食材才能烹饪");
        }
        return results;
    }

    public Food Cook(List<int> ingredients, bool learnRecipe = true)
    {
        int nullCount = 0;
        foreach (var id in ingredients)
            if (id != -1) nullCount++;

        if (nullCount > 0)
        {
            if (ingredients.Count == MaxIngredientCount)
            {
                Food cookResult = null;
                foreach (var r in recipeCache)
                {
                    // matchData is declared per recipe so the improveQuality flag used for Plus
                    // comes from the recipe that matched.
                    Recipe.MatchData matchData;
                    if (r.Match(ingredients, out matchData))
                    {
                        // When StepMinute returns false, null is returned before anything is
                        // learned, counted or consumed.
                        if (GameMgr.Get<IGameTimer>().StepMinute(r.time, GameTimerFuncTag.OnlyNoDrive, true))
                        {
                            cookResult = new Food(r.result, 1);
                            cookResult.taste = r.taste;
                            cookResult.Characteristic["Plus"] = GetPlusLevel(GameMgr.Get<ITeamManager>().GetTeamCook(), matchData.improveQuality);
                            if (learnRecipe && CookData.recipe.Add(r.recipeID))
                            {
                                MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.Recipe++;
                            }
                        }
                        else
                        {
                            return null;
                        }
                        // The first matching recipe ends the search, whether or not its dish is
                        // built here.
                        break;
                    }
                }

                int count_varieties = 0;
                int food_weigh = 0;
                int food_quality = 0;
                int symbol = 1;
                var varietiesList = new List<string>();
                foreach (var ing in ingredients)
                {
                    if (ing != -1)
                    {
                        var items = GameMgr.Get<IItemManager>().GetGoodsFromCsv(ing);
                        food_weigh += Mathf.RoundToInt(items.Characteristic["Mass"]);
                        var quality = Mathf.RoundToInt(items.Characteristic["Quality"]);
                        if (quality < 0) symbol = -1;

                        food_quality += Mathf.Abs(quality);

                        //统计食材种类数量
                        var varieties = Data.Instance.TableAgent.GetString("Objects", items.ID.ToString(), "Tag");
                        if (!varietiesList.Contains(varieties))
                        {
                            varietiesList.Add(varieties);
                            count_varieties++;
                        }
                    }
                }
                food_quality *= symbol;

                // No recipe matched, so the fallback dish takes ten minutes and is counted as a
                // food failure.
                if (cookResult == null)
                {
                    if (GameMgr.Get<IGameTimer>().StepMinute(10, GameTimerFuncTag.OnlyNoDrive, true))
                    {
                        cookResult = new Food(16000, 1);
                        // Only the fallback dish has its summed quality divided by 3; a matched
                        // recipe keeps the full sum.
                        food_quality /= 3;
                        MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.FoodFail++;
                    }
                    else
                    {
                        return null;
                    }
                }
                cookResult.Characteristic["Mass"] = food_weigh;
                cookResult.Characteristic["Quality"] = food_quality;
                cookResult.Characteristic["Count"] = count_varieties;

                // The hook gets a one-element list so listeners can handle Cook and CookAll
                // results the same way.
                var hookArg = new HookArg(HookType.Cook, ingredients, new List<Food> { cookResult });
                MessageManager.Instance.Get<HookType>().DispatchMessage(HookType.Hook, this, hookArg);

                if (!hookArg.willReturn)
                {
                    //播放烹饪声效
                    AudioControl.Instance.PlaySound("Event/Cook", 1);

                    GameMgr.Get<IItemManager>().AddFood(cookResult);
                    // One unit is removed per filled slot, so an id that fills two slots loses two
                    // units.
                    foreach (var ing in ingredients)
                    {
                        if (ing != -1)
                            GameMgr.Get<IItemManager>().AddGoods(ing, -1);
                    }
                }


                return cookResult;
            }
            else
            {
                Debug.LogError("食材数目不对");
            }
        }
        else
        {
            Debug.LogError("至少要一样食材才能烹饪");
        }
        return null;
    }

    public Recipe GetRecipe(int id)
    {
        // Returns null when no cached recipe has that id.
        return recipeCache.Find(recipe => recipe.recipeID == id);
    }

    /// <summary>
    /// 随机学会一个未学习的配方
    /// </summary>
    public void GetRandomRecipe()
    {
        List<int> unLearnedRecipe = new List<int>();
        foreach (var r in recipeCache)
        {
            if (!CookData.recipe.Contains(r.recipeID))
            {//获取未学习的配方
                unLearnedRecipe.Add(r.recipeID);
            }
        }
        // Once every recipe is known, nothing changes and no dialog opens.
        if (unLearnedRecipe.Count == 0) return;

        // The integer overload excludes the upper bound, so the index stays within 0 to Count - 1.
        var randomRecipe = UnityEngine.Random.Range(0, unLearnedRecipe.Count);

        CookData.recipe.Add(unLearnedRecipe[randomRecipe]);
        MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.Recipe++;
        // The dish name is found by following the recipe's Result column into the Food table.
        Debug.Log(Data.Instance.TableAgent.GetString("Food", Data.Instance.TableAgent.GetString("Recipe", unLearnedRecipe[randomRecipe].ToString(), "Result"), "Name"));
        UIManager.Instance.Open("DialogWindowUI", 0, "", new DialogWindowUI.DialogWindowUIArg(
                "Common_Inform",
                Localization.Instance.Format("CookManager_GetRandomRecipe", new string[] { Data.Instance.TableAgent.GetString("Food", Data.Instance.TableAgent.GetString("Recipe", unLearnedRecipe[randomRecipe].ToString(), "Result"), "Name") }),
                null,
                "Common_Confirm",
                () => { },
                -1));
    }

    //输入：teamCook 返回：habitLevel

    public int GetPlusLevel(int teamCook, bool improveQuality)
    {
        int habitLevel = 0;
        // First roll: level 1 when a value in [0, 50] is below teamCook and teamCook exceeds 10.
        // Above 50, this roll always succeeds.
        float tmp = UnityEngine.Random.Range(0f, 50f);
        int level = teamCook;
        if (tmp < level && level > 10) habitLevel = 1;
        // Second roll: it overrides with level 2 when a value in [10, 100] is below teamCook and
        // teamCook exceeds 20. With teamCook 30, a first roll of 40 and a second roll of 25 give
        // 2.
        if (UnityEngine.Random.Range(10f, 100f) < level && level > 20) habitLevel = 2;
        // improveQuality adds one level after the rolls, so teamCook 5 still yields 1, while the
        // cap below turns 2 + 1 into 2.
        if (improveQuality) habitLevel++;
        if (habitLevel > 2)
        {
            habitLevel = 2;
        }
        return habitLevel;
    }
}
