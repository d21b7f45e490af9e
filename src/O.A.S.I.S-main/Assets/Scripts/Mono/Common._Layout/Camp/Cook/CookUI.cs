/*
 * Drives the camp cooking window, which has five ingredient slots held in Ingredients, a package
 * list of owned ingredient items, a list of known recipes and a result slot. Picking a package
 * item fills the first empty slot, clicking a slot empties it, and clicking a recipe fills slots
 * with owned items that meet its required ingredients. After every change UpdateIngredient and
 * UpdatePackage run, which read stock from the item manager and rebuild their views. UpdateRecipe
 * also runs after cooking, so recipe availability shows the stock that was used. Cook and CookAll
 * pass the slot list to the cook manager and report what was made, and they close the window when
 * nothing results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using IxraTor.Core;
using IxraTor.Core.Events;
using UnityEngine;
using UnityEngine.UI;
using IxraTor.Utilities;
using App.Common;
/// <summary>
/// 烹饪UI弹窗
/// </summary>
public class CookUI : UIBase
{
    /// <summary>
    /// 已有食材
    /// </summary>
    List<int> Ingredients;

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        // The debug button is hidden here, although its listener below is still wired.
        Get<Button>("Debug").gameObject.SetActive(false);
        Get<Button>("Cook").onClick.AddListener(Cook);
        Get<Button>("CookAll").onClick.AddListener(CookAll);
        Get<Button>("Close").onClick.AddListener(() =>
        {
            MonoSingleton<UIManager>.Instance.Close(this);
        });
        Get<Button>("Debug").onClick.AddListener(() =>
        {
            // Goes through every key of the Objects table and grants 10 of each entry whose Tag
            // list includes Ingredient. It then rebuilds the package list so those items appear.
            foreach(string table in MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Objects"))
            {
                if (MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("Objects", table, "Tag").Contains(e => e == "Ingredient"))
                    GameMgr.Get<IItemManager>().AddGoods(int.Parse(table), 10);
            }
            UpdatePackage();
        });
    }

    /// <summary>
    /// Runs each time the window is shown. Slot listeners are created only when the list is first
    /// built or has the wrong size. On a later opening the five slots are just reset to -1, which
    /// means no ingredient.
    /// </summary>
    public override void OnDisplay(object args)
    {
        base.OnDisplay(args);
        if (Ingredients == null || Ingredients.Count != 5)
        {
            Ingredients = new List<int>(5);
            for (int i = 0; i < 5; i++)
            {
                Ingredients.Add(-1);
                // Copies the loop index so that each slot's listener clears its own slot rather
                // than the final value of i.
                int x = i;
                Utils.SetListener(Get<Transform>("Ingredient" + i).Find("Slot").GetComponent<Button>().onClick, () =>
                {
                    // Clicking a slot empties it. UpdateIngredient then compacts the slots, and
                    // UpdatePackage lists the item in the package again.
                    Ingredients[x] = -1;
                    UpdateIngredient();
                    UpdatePackage();
                });
            }
        }
        else
        {
            for (int i = 0; i < 5; i++)
                Ingredients[i] = -1;
        }
        Get<Text>("Team").text = Singleton<Localization>.Instance.GetText("Key_TeamCook") + GameMgr.Get<ITeamManager>().GetTeamCook();
        Get<Text>("Success").text = "";

        UpdateIngredient();
        UpdatePackage();
        UpdateRecipe();
        // Passing null hides the result icon and text until something is cooked.
        UpdateResult(null);
    }

    ///更新食材界面
    private void UpdateIngredient()
    {
        // Moves empty (-1) entries behind filled ones so that selections occupy the leading slots.
        // Filled entries all compare as equal, so their relative order is not guaranteed to be
        // kept.
        Ingredients.Sort((a, b) => { if (a == -1) return 1; else if (b == -1) return -1; else return 0; });

        for (int i = 0; i < 5; i++)
        {
            // A slot whose item the player no longer owns, for example when its stock reaches 0
            // after cooking, is emptied here. This happens after the sort, so the emptied slot
            // stays in place until the next call.
            if (GameMgr.Get<IItemManager>().GetGoodsCout(Ingredients[i]) <= 0)
                Ingredients[i] = -1;
            if (Ingredients[i] == -1)
            {
                Get<Transform>("Ingredient" + i).Find("Slot/Image").gameObject.SetActive(false);
                Get<Transform>("Ingredient" + i).Find("Slot/Count").gameObject.SetActive(false);
                Get<Transform>("Ingredient" + i).Find("Text").GetComponent<Text>().text = Singleton<Localization>.Instance.GetText("Key_None");
            }
            else
            {
                Get<Transform>("Ingredient" + i).Find("Slot/Image").gameObject.SetActive(true);
                Get<Transform>("Ingredient" + i).Find("Slot/Count").gameObject.SetActive(true);
                // Icons load from Pic/property/ followed by the item ID. The count shows the
                // item's whole stock.
                Get<Transform>("Ingredient" + i).Find("Slot/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + Ingredients[i], false);
                Get<Transform>("Ingredient" + i).Find("Slot/Count").GetComponent<Text>().text = GameMgr.Get<IItemManager>().GetGoodsCout(Ingredients[i]).ToString();
                Get<Transform>("Ingredient" + i).Find("Text").GetComponent<Text>().text = GameMgr.Get<IItemManager>().GetGoodsFromCsv(Ingredients[i]).Name;
            }
        }
    }

    ///更新背包
    private void UpdatePackage()
    {
        GameMgr.Get<IItemManager>().RefreshPackages();
        List<Items> list = new List<Items>();
        foreach (var v in MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items)
        {
            // Lists only items whose table entry carries the Ingredient tag and that are not
            // already in a slot. As a result each item can occupy at most one slot.
            if (GameMgr.Get<IItemManager>().GetGoodsFromCsv(v.ID).tags.Contains("Ingredient") && !Ingredients.Contains(v.ID))
                list.Add(v);
        }
        // Uses the default ordering of Items.
        list.Sort();
        BuildMultipleItem(Get<Transform>("Package"), list, (child, item) =>
        {
            Utils.SetListener(child.transform.Find("Slot").GetComponent<Button>().onClick, () =>
            {
                // Guards a listener on an item that is already in a slot: the player gets a notice
                // and no duplicate is added.
                if (Ingredients.Contains(item.ID))
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("CookUIScript_Inform1"), null, "Confirm_HaoDe", () => { }));
                    return;
                }
                // Fills the first empty slot. When all five slots are full, the click does
                // nothing.
                for (int i = 0;i < 5; i++)
                {
                    if (Ingredients[i] == -1)
                    {
                        Ingredients[i] = item.ID;
                        // Clears the result preview because the slot contents changed.
                        UpdateResult(null);
                        UpdateIngredient();
                        UpdatePackage();
                        return;
                    }
                }
            });
            child.transform.Find("Slot/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + item.ID, false);
            child.transform.Find("Slot/Count").GetComponent<Text>().text = item.GoodsCout.ToString();
            child.transform.Find("Text").GetComponent<Text>().text = item.Name;
        });
    }

    /// <summary>
    /// 获取调整后的数目
    /// </summary>
    private int GetRealCount(int id, List<int> Ingredients = null)
    {
        // Defaults to the live slots. UpdateRecipe passes its scratch list instead, so it can test
        // availability without touching the player's selection.
        if (Ingredients == null)
            Ingredients = this.Ingredients;
        if (GameMgr.Get<IItemManager>().GetGoods(id) is Items item)
        {
            // Returns the stock minus one for each slot that already holds this ID. For example, 3
            // owned with one slot holding it gives 2. Returns 0 when the item manager has no Items
            // entry for the ID.
            int count = item.GoodsCout;
            foreach (int v in Ingredients)
            {
                if (v == item.ID)
                    count--;
            }
            return count;
        }
        return 0;
    }

    ///更新可制作的食物
    private void UpdateResult(Food food)
    {
        if (food == null)
        {
            Get<Transform>("Result").Find("Slot/Image").gameObject.SetActive(false);
            Get<Transform>("Result").Find("Text").GetComponent<Text>().text = "";
            return;
        }
        
        Get<Transform>("Result").Find("Slot/Image").gameObject.SetActive(true);
        Get<Transform>("Result").Find("Slot/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.Load<Sprite>("Pic/property/" + food.ID, false);
        Get<Transform>("Result").Find("Text").GetComponent<Text>().text = food.Name;
    }

    ///更新食谱
    private void UpdateRecipe()
    {
        // Sets the achievement's recipe counter to the number of known recipes, and only while
        // that counter is still 0.
        if (MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.Recipe == 0 &&
            GameMgr.Get<ICookManager>().CookData.recipe.Count > 0)
            MonoSingleton<ArchivementMono>.Instance.archivementGlobalData.PlayerStatus.Recipe = GameMgr.Get<ICookManager>().CookData.recipe.Count;

        // Scratch copy sized like the real slots. It is reset to all -1 for each recipe and filled
        // as a dry run, so the player's selection is not changed.
        List<int> ingredients = new List<int>(this.Ingredients);
        List<KeyValuePair<int, bool>> list = new List<KeyValuePair<int, bool>>();
        foreach (int id in GameMgr.Get<ICookManager>().CookData.recipe)
        {
            for (int i = 0; i < ingredients.Count; i++)
                ingredients[i] = -1;
            Recipe recipe = GameMgr.Get<ICookManager>().GetRecipe(id);
            bool useable = true;
            // Skips optional and empty requirements. Each required ID or tag must be met by a
            // different owned item placed into the scratch slots. Otherwise the recipe is marked
            // unusable and the loop stops.
            foreach (var ingredient in recipe.ingredients)
            {
                if (!ingredient.optional)
                {
                    if (ingredient.ID != -1)
                    {
                        // Because of the Contains check, an item already used for an earlier
                        // requirement cannot meet another. So if a recipe lists the same ID twice,
                        // the second lookup fails.
                        Items item2 = MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items.Find(e => e.ID == ingredient.ID && !ingredients.Contains(e.ID));
                        if (item2 != null && GetRealCount(item2.ID, ingredients) > 0)
                        {
                            for (int i = 0; i < ingredients.Count; i++)
                            {
                                if (ingredients[i] == -1)
                                {
                                    ingredients[i] = item2.ID;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            useable = false;
                            break;
                        }
                    }
                    else if (!string.IsNullOrEmpty(ingredient.tag))
                    {
                        // Takes the first item that carries both the Ingredient tag and the
                        // required tag and is not yet in the scratch slots. That item's stock must
                        // be positive.
                        Items item2 = MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items.Find(e => 
                        e.tags.Contains("Ingredient") && e.tags.Contains(ingredient.tag) && !ingredients.Contains(e.ID));
                        if (item2 != null && GetRealCount(item2.ID, ingredients) > 0)
                        {
                            for (int i = 0; i < ingredients.Count; i++)
                            {
                                if (ingredients[i] == -1)
                                {
                                    ingredients[i] = item2.ID;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            useable = false;
                            break;
                        }
                    }
                }
            }
            list.Add(new KeyValuePair<int, bool>(id, useable));
        }
        // Orders the rows by recipe ID.
        list.Sort((a, b) =>
        {
            return a.Key.CompareTo(b.Key);
        });
        BuildMultipleItem(Get<Transform>("Recipe"), list, (child, listItem) =>
        {
            // Looks up the recipe's Result food ID in the Recipe table, then that food's Name. If
            // the dry run failed, a red not-enough note is added.
            child.transform.Find("Scroll/Text").GetComponent<Text>().text = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Food",
                MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Recipe", listItem.Key.ToString(), "Result"), "Name")
                + (listItem.Value ? "" : "<color=#FF4747>" + Singleton<Localization>.Instance.GetText("CookUIScript_NotEnough") + "</color>");
            Utils.SetListener(child.GetComponent<Button>().onClick, () =>
            {
                // A usable recipe replaces the current selection. For an unusable recipe the
                // current items stay, and the fill only uses the slots that are still empty.
                if (listItem.Value)
                {
                    for (int i = 0; i < Ingredients.Count; i++)
                        Ingredients[i] = -1;
                }
                Recipe recipe = GameMgr.Get<ICookManager>().GetRecipe(listItem.Key);
                if (recipe != null)
                {
                    List<Recipe.Ingredient> list2 = new List<Recipe.Ingredient>();
                    foreach (var ingredient in recipe.ingredients)
                    {
                        if (!ingredient.optional)
                        {
                            if (ingredient.ID != -1)
                            {
                                // Does the same fill as the dry run but on the real slots, with
                                // GetRealCount checked against them. Requirements that cannot be
                                // met are collected in list2 instead of stopping the loop.
                                Items item2 = MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items.Find(e => e.ID == ingredient.ID && !Ingredients.Contains(e.ID));
                                if (item2 != null && GetRealCount(item2.ID) > 0)
                                {
                                    for (int i = 0; i < Ingredients.Count; i++)
                                    {
                                        if (Ingredients[i] == -1)
                                        {
                                            Ingredients[i] = item2.ID;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    list2.Add(ingredient);
                                }
                            }
                            else if (!string.IsNullOrEmpty(ingredient.tag))
                            {
                                Items item2 = MonoSingleton<App.Common.Data>.Instance.Get<ItemData>("Default").items.Find(e =>
                                e.tags.Contains("Ingredient") && e.tags.Contains(ingredient .tag)&& !Ingredients.Contains(e.ID));
                                if (item2 != null && GetRealCount(item2.ID) > 0)
                                {
                                    for (int i = 0; i < Ingredients.Count; i++)
                                    {
                                        if (Ingredients[i] == -1)
                                        {
                                            Ingredients[i] = item2.ID;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    list2.Add(ingredient);
                                }
                            }
                        }
                    }
                    // If anything is missing, the partial fill is undone. A dialog then lists the
                    // missing requirements by their Ingredient.ToString names, joined by the
                    // localized comma.
                    if (list2.Count > 0)
                    {
                        for (int i = 0; i < Ingredients.Count; i++)
                            Ingredients[i] = -1;
                        StringBuilder sb = new StringBuilder(Singleton<Localization>.Instance.GetText("CookUIScript_Lack"));
                        for (int j = 0; j < list2.Count; j++)
                        {
                            sb.Append(list2[j].ToString());
                            if (j != list2.Count - 1)
                                sb.Append(Singleton<Localization>.Instance.GetText("Common_Comma"));
                        }
                        MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", sb.ToString(), null, "Confirm_HaoDe", () => { }));
                    }
                    UpdateResult(null);
                    UpdateIngredient();
                    UpdatePackage();
                }
            });
            // The question button shows the recipe's formatted description.
            Utils.SetListener(child.transform.Find("Question").GetComponent<Button>().onClick, () =>
            {
                var recipe = GameMgr.Get<ICookManager>().GetRecipe(listItem.Key);
                if (recipe != null)
                {
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", recipe.ToString(), null, "Confirm_HaoDe", () => { }));
                }
            });
        });
    }

    void Cook()
    {
        // Counts the filled slots, since cooking needs at least one.
        int count = 0;
        foreach (int id in Ingredients)
        {
            if (id != -1)
                count++;
        }
        if (count > 0)
        {
            
            // Passes the slot list to the cook manager. A null result closes the window; otherwise
            // the food's full name is announced.
            Food food = GameMgr.Get<ICookManager>().Cook(Ingredients, true);
            UpdateResult(food);
            if (food != null)
            {
                MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("CookUIScript_Cook", food.FullName), null, "Common_Confirm", () => { }));
            }
            else
            {
                MonoSingleton<UIManager>.Instance.Close(this);
            }
            // Refreshes all three views afterwards so that stock changes and recipe availability
            // are shown.
            UpdateIngredient();
            UpdatePackage();
            UpdateRecipe();
        }
        else
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("CookUIScript_Inform2"), null, "Confirm_WoZhiDaoLe", () => { }));
    }

    void CookAll()
    {
        int count = 0;
        // min becomes the smallest stock among the items in the slots, and it caps the amount
        // offered by ChooseAmountPanel. For example, stocks of 4 and 9 allow at most 4 batches.
        int min = int.MaxValue;
        foreach (int id in Ingredients)
        {
            if (id != -1)
            {
                count++;
                min = Mathf.Min(min, GameMgr.Get<IItemManager>().GetGoodsCout(id));
            }
        }
        if (count > 0)
        {
            MonoSingleton<UIManager>.Instance.Open("ChooseAmountPanel", 2, "", new ChooseAmountUIArg(min, value =>
            {
                // Cooks the chosen number of batches from the selected slots.
                List<Food> foods = GameMgr.Get<ICookManager>().CookAll(Ingredients, value, true);
                if (foods.Count > 0)
                {
                    UpdateResult(foods[0]);
                    StringBuilder temp = new StringBuilder();
                    // Groups the results by full name and counts them. Foods [A, A, B] are shown
                    // as A x2 and B x1, separated by the localized comma.
                    Dictionary<string, int> pairs = new Dictionary<string, int>();
                    for (int i = 0; i < foods.Count; i++)
                    {
                        if (!pairs.ContainsKey(foods[i].FullName))
                            pairs.Add(foods[i].FullName, 0);
                        pairs[foods[i].FullName]++;
                    }
                    int index = 0;
                    foreach (var v in pairs)
                    {
                        index++;
                        temp.Append($"{v.Key} x{v.Value}");
                        // index stops the comma from being added after the last entry.
                        if (index < pairs.Count)
                            temp.Append(Singleton<Localization>.Instance.GetText("Common_Comma"));
                    }
                    MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.Format("CookUIScript_Cook", temp.ToString()), null, "Common_Confirm", () => { }));
                    UpdateIngredient();
                    UpdatePackage();
                    UpdateRecipe();
                }
                else
                {
                    // An empty result list closes the window.
                    MonoSingleton<UIManager>.Instance.Close(this);
                }
                return;
            }));
        }
        else
            MonoSingleton<UIManager>.Instance.Open("DialogWindowUI", 2, "", new DialogWindowUI.DialogWindowUIArg("Common_Inform", Singleton<Localization>.Instance.GetText("CookUIScript_Inform2"), null, "Confirm_WoZhiDaoLe", () => { }));
    }
}
