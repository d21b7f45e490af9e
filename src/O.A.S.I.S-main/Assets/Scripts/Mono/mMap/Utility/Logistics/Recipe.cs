/*
 * Models one cooking recipe loaded from the Recipe table: a result food, a time, a taste and
 * exactly five ingredient requirements. Each requirement is a fixed item ID, an item tag or empty,
 * and can be marked optional. The constructor parses the requirements and sorts them so that
 * required ones come first. Match then consumes a five-entry list of item IDs against them in that
 * order and checks the leftovers. Ingredient's ordering, equality and text feed the sort, Recipe's
 * own CompareTo and its ToString.
 */
using System.Collections.Generic;
using System.Text;
using App.Common;
using IxraTor.Utilities;

/// <summary>
/// 配方类
/// </summary>
public class Recipe : System.IComparable<Recipe>
{
    /// <summary>
    /// 食材要求
    /// </summary>
    public struct Ingredient : System.IComparable<Ingredient>
    {
        /// <summary>
        /// 限定食物ID
        /// </summary>
        public int ID;

        /// <summary>
        /// 食物标签
        /// </summary>
        public string tag;

        /// <summary>
        /// 可以为空
        /// </summary>
        public bool optional;

        /// <summary>
        /// Requirement for a fixed item; the tag stays empty.
        /// </summary>
        public Ingredient(int ID, bool optional = false)
        {
            this.ID = ID;
            this.tag = "";
            this.optional = optional;
        }

        /// <summary>
        /// Requirement for a tag; ID -1 marks it as tag-based.
        /// </summary>
        public Ingredient(string tag, bool optional = false)
        {
            ID = -1;
            this.tag = tag;
            this.optional = optional;
        }

        /// <summary>
        /// Empty is the padding entry, with neither an ID nor a tag.
        /// </summary>
        public bool IsEmpty
        {
            get { return ID == -1 && string.IsNullOrEmpty(tag); }
        }


        /// <summary>
        /// Orders required entries before optional ones, and optional ones before empty ones. With
        /// the same optional flag, IDs sort in descending order, so fixed IDs come before ID -1
        /// entries. Two ID -1 entries sort by tag in reverse, so an empty tag comes after named
        /// tags. For example, required 12, required Meat, optional 7 and an empty slot sort in
        /// exactly that order.
        /// </summary>
        public int CompareTo(Ingredient other)
        {
            if (optional == other.optional)
            {
                if (ID == other.ID && ID == -1)
                {
                    return -tag.CompareTo(other.tag);
                }
                return -1 * ID.CompareTo(other.ID);
            }
            if (IsEmpty || other.IsEmpty)
                return IsEmpty.CompareTo(other.IsEmpty);
            return optional.CompareTo(other.optional);
        }


        public override bool Equals(object obj)
        {
            if (obj is Ingredient)
            {
                Ingredient other = (Ingredient)obj;
                return ID == other.ID && tag == other.tag && optional == other.optional;
            }
            return false;
        }


        /// <summary>
        /// Combines all three fields that Equals compares, so equal ingredients get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 268280292;
            hashCode = hashCode * -1521134295 + ID.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(tag);
            hashCode = hashCode * -1521134295 + optional.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Empty gives an empty string. Otherwise the result is the Objects table name for an ID or
        /// the TagText table name for a tag, followed by the localized optional marker when the
        /// entry is optional.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (IsEmpty)
                return "";
            if (ID != -1)
            {
                sb.Append(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", ID.ToString(), "Name"));
            }
            else
            {
                sb.Append(MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("TagText", tag, "Name"));
            }
            if (optional)
            {
                sb.Append(" " + Singleton<Localization>.Instance.GetText("CookManager_ToStringOptional") + " ");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Lets ints and strings be used directly where an Ingredient is expected, as required
        /// (non-optional) requirements.
        /// </summary>
        public static implicit operator Ingredient(int a)
        {
            return new Ingredient(a);
        }
        public static implicit operator Ingredient(string a)
        {
            return new Ingredient(a);
        }
    }

    /// <summary>
    /// 匹配到的内容
    /// </summary>
    public struct MatchData
    {
        public bool match;
        /// <summary>
        /// Set by Match when a leftover advanced salt or advanced sweet fits the recipe's taste.
        /// </summary>
        public bool improveQuality;
    }

    /// <summary>
    /// 配方ID
    /// </summary>
    public int recipeID;

    /// <summary>
    /// 烹饪食物
    /// </summary>
    public int result;

    /// <summary>
    /// 食材要求
    /// </summary>
    public List<Ingredient> ingredients = new List<Ingredient>();

    /// <summary>
    /// 配方附带时间
    /// </summary>
    public int time;

    /// <summary>
    /// 口味
    /// </summary>
    public string taste;

    public Recipe(int ID)
    {
        this.recipeID = ID;
        result = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Recipe", ID.ToString(), "Result");
        time = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Recipe", ID.ToString(), "Time");
        taste = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Recipe", ID.ToString(), "Taste");
        // Always builds five entries: table values after the fifth are ignored, and missing ones
        // become empty padding. A trailing ? marks a value as optional, numeric text becomes an
        // item ID and any other text becomes a tag. For example, 1203? is an optional ID and Meat
        // is a required tag.
        string[] datas = MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("Recipe", ID.ToString(), "Ingredient");
        for (int i = 0; i < 5; i++)
        {
            if (i < datas.Length)
            {
                string str = datas[i];
                bool optional = false;
                if (str.EndsWith("?"))
                {
                    str = str.Substring(0, str.Length - 1);
                    optional = true;
                }
                if (int.TryParse(str, out var ID2))
                    ingredients.Add(new Ingredient(ID2, optional));
                else
                    ingredients.Add(new Ingredient(str, optional));
            }
            else
                ingredients.Add(new Ingredient(-1));
        }
        // The sort puts fixed IDs ahead of tags, so Match claims specific items before tag
        // requirements can take them.
        ingredients.Sort();
    }

    /// <summary>
    /// 判断列表和配方是否匹配
    /// </summary>
    public bool Match(List<int> data, out MatchData match)
    {
        match = default(MatchData);
        // Lists of a different length never match; the cooking slots hold five entries, the same
        // as the requirements.
        if (data.Count != ingredients.Count)
            return false;

        // Working copy. Each met requirement removes one matching entry, so one item cannot meet
        // two requirements.
        List<int> list = new List<int>(data);
        for (int i = 0;i < ingredients.Count; i++)
        {
            if (ingredients[i].ID != -1)
            {
                bool contained = false;
                for (int j = 0;j < list.Count;j++)
                {
                    if (list[j] == ingredients[i].ID)
                    {
                        contained = true;
                        list.RemoveAt(j);
                        break;
                    }
                }
                if (!contained && !ingredients[i].optional)
                    return false;
            }
            else if (!string.IsNullOrEmpty(ingredients[i].tag))
            {
                bool contained = false;
                for (int j = 0; j < list.Count; j++)
                {
                    // Tag requirements check the item table's tags, and empty -1 entries are
                    // skipped.
                    if (list[j] != -1 && GameMgr.Get<IItemManager>().GetGoodsFromCsv(list[j]).tags.Contains(ingredients[i].tag))
                    {
                        contained = true;
                        list.RemoveAt(j);
                        break;
                    }
                }
                if (!contained && !ingredients[i].optional)
                    return false;
            }
        }
        // Checks the leftover entries. Empty ones are fine. Advanced salt fits only salty recipes
        // and advanced sweets only sweet ones, and either raises quality. Any other leftover must
        // match some requirement's ID or tag. For example, requirements 12 and Meat with data 12,
        // 30, 30 (30 tagged Meat) pass, and the second 30 is accepted as an extra.
        for (int i = 0;i < list.Count;i++)
        {
            if (list[i] != -1)
            {
                Items item = GameMgr.Get<IItemManager>().GetGoodsFromCsv(list[i]);
                if (item.tags.Contains("AdvancedSalt"))
                {
                    if (taste == "Salty")
                    {
                        match.improveQuality = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (item.tags.Contains("AdvancedSweets"))
                {
                    if (taste == "Sweet")
                    {
                        match.improveQuality = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (!ingredients.Contains(ing => ing.ID == item.ID) &&
                    !ingredients.Contains(ing => item.tags.Contains(ing.tag)))
                    return false;
            }
        }

        return true;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        // Joins the non-empty requirements with +. Empty entries sort last, so none of them come
        // before the first real entry.
        for (int i = 0;i < ingredients.Count;i++)
        {
            if (!ingredients[i].IsEmpty)
            {
                if (i != 0)
                    sb.Append(" + ");
                sb.Append(ingredients[i].ToString());
            }
        }
        // Fills the localized template with the food name, the requirement list and the cooking
        // duration with its spaces removed.
        return Singleton<Localization>.Instance.Format("CookManager_RecipeToString", 
            MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Food", result.ToString(), "Name"),
            sb.ToString(), GameDateTime.ByMinutes(time).ToDurationString().Replace(" ", ""));
    }

    /// <summary>
    /// Compares the first requirement that differs. Every recipe has five requirements, so the
    /// count comparison is only reached when all five match, and it then returns 0.
    /// </summary>
    public int CompareTo(Recipe other)
    {
        if (ingredients.Count == other.ingredients.Count)
        {
            for (int i = 0; i < ingredients.Count; i++)
            {
                if (!ingredients[i].Equals(other.ingredients[i]))
                {
                    return ingredients[i].CompareTo(other.ingredients[i]);
                }
            }
        }
        return -ingredients.Count.CompareTo(other.ingredients.Count);
    }
}
