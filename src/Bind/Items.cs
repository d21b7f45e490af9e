/*
 * Defines the inventory item types: a base item plus parts, equipment, materials and food. Each
 * reads names, descriptions, weights and other values from static tables through the shared
 * TableAgent, keyed by the item ID. Constructors that take an ID fill the stored fields once,
 * while most read-only properties query the table again on every get. Parts and Equip take unique
 * personal IDs from the static counter in GoodsPersonalId, and Parts derive their weight from
 * their recipe materials. The copy constructors of Equip and Food reuse the origin's
 * characteristic dictionary and tag set instead of building new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Utilities = IxraTor.Utilities;

/// <summary>
/// Base item: an ID into the Objects table, a stack count, a weight, recipe materials, numeric
/// characteristics and tags. Sorting uses the ID.
/// </summary>
public class Items : IComparable<Items>
{
    public int PersonalID;
    public int ID;
    public int Weight;
    public int GoodsCout;
    public string SyType;

    /// <summary>
    /// The setter is empty, so assigned values are discarded and the name is always read from the
    /// Objects table; subclasses override this to read their own table.
    /// </summary>
    public virtual string Name
    {
        set{}
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", ID.ToString(), "Name");}
    }

    [JsonIgnore]
    public virtual string Description
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", ID.ToString(), "Description");}
    }

    public int DPersonalId = -1;

    public List<SynthesisMaterial> synthesisMaterial = new List<SynthesisMaterial>();

    /// <summary>
    /// Named numeric attributes filled from the table's Characteristic column. Constructors and
    /// getters below also insert extra keys such as ItemBuff_DontAutoEat.
    /// </summary>
    public Dictionary<string, float> Characteristic = new Dictionary<string, float>();

    public HashSet<string> tags = new HashSet<string>();
    public Items()
    {
    }

    /// <summary>
    /// Loads weight, SyType, recipe materials, tags and characteristics for the given ID; the
    /// parameterless constructor skips all table lookups.
    /// </summary>
    public Items(int ID, int GoodsCout = 0)
    {
        this.ID = ID;
        this.Weight         =   Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Objects", ID.ToString(), "Weight");
        this.SyType             =Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("SynsMenu", ID.ToString(), "SyType");
        this.GoodsCout = GoodsCout;
        GetSynthesisMaterial();
        GetTags("Objects");
        
        // Item 1001 gets randomized characteristics instead of fixed ones, and this branch returns
        // early, so the MoodReduce check at the end does not run for it.
        if (ID == 1001)
        {
            var characteristicItems =   Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Objects", ID.ToString(), "Characteristic");
            int j                   =   0;
            
            string[] item1  =   characteristicItems.Split('|'); 
            // Splitting on both separators turns "k1:v1|k2:v2" into [k1, v1, k2, v2], so the key
            // of entry i sits at index 2*i, which is what j steps through.
            string[] item   =   characteristicItems.Split('|',':'); 

            for (int i = 0; i < item1.Length; i++)
            {
                List<string> a  =   Logic.GetNumbs(item1[i]);
                int[] j2        =   new int[2];
                // When an entry does not yield exactly two numbers, both bounds stay 0 and
                // Random.Range(0, 0) gives 0.
                if (a.Count == 2)
                {
                        j2[0]   =   int.Parse(a[0]);
                        j2[1]   =   int.Parse(a[1]);
                }
                int value = 0;
                // The int overload of Unity's Random.Range excludes the upper bound, so bounds 3
                // and 8 give a value from 3 to 7.
                value           =UnityEngine.Random.Range(j2[0],j2[1]);
                Characteristic.Add(item[j],value);
                j += 2;
            }
            return;
        }
        else
        {
            foreach (var item in Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("Objects", ID.ToString(), "Characteristic"))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    // Only entries of the form key:value with exactly one colon are kept. The
                    // value must parse as an integer, and a repeated key makes Add throw.
                    var strs = item.Split(':');
                    
                    if (strs.Length == 2)
                    {
                        Characteristic.Add(strs[0], int.Parse(strs[1]));
                    }
                }
            }
            
        }

        // An item whose MoodReduce is below -1 is tagged with ItemBuff_DontAutoEat, stored as 0.
        if (Characteristic.ContainsKey("MoodReduce"))
        {
         if(Characteristic["MoodReduce"]<-1)
         {
             if (Characteristic.ContainsKey("ItemBuff_DontAutoEat"))
             {
                 Characteristic["ItemBuff_DontAutoEat"]=0;
             }
             else
                 Characteristic.Add("ItemBuff_DontAutoEat",0);
         }
        }
    }



    public void GetTags(string tableName)
    {
        // Empty tag strings are skipped, and the HashSet drops duplicates, so calling this more
        // than once adds nothing new.
        string[] tagsStrings    =   Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings(tableName, ID.ToString(), "Tag");

        foreach (var tag in tagsStrings)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                tags.Add(tag);
            }
        }
    }

    //获取物品的合成材料
    public void GetSynthesisMaterial()
    {
        string srt      =     Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("SynsMenu", ID.ToString(), "NeedSource");
        GetsynthesisMaterial(srt);
    }
    /// <summary>
    /// The NeedSource text is a list of id_amount pairs separated by '|'. For example,
    /// "101_2|102_3" becomes [101, 2, 102, 3] and yields materials (101, 2) and (102, 3). A
    /// trailing odd token is ignored by the loop bound.
    /// </summary>
    void GetsynthesisMaterial(string srt)
    {
        if (srt != "")
        {
            var nums    =   srt.Split('_','|');
            int j       =   0, k = 1;
            while (j < nums.Length - 1)
            {
                SynthesisMaterial synthesisMaterials    =   new SynthesisMaterial();
                synthesisMaterials.Id                   =   int.Parse(nums[j]);
                synthesisMaterials.Amount               =   int.Parse(nums[k]);
                synthesisMaterial.Add(synthesisMaterials);
                j                                       +=  2;
                k                                       +=  2;
            }
        }
    }

    /// <summary>
    /// Orders items by ascending ID; items with the same ID compare equal whatever their count.
    /// </summary>
    public int CompareTo(Items other)
    {
        if (other.ID < ID)
            return 1;
        else if (other.ID == ID)
            return 0;
        else
            return -1;
    }

    /// <summary>
    /// Produces text such as "Bandage x3" from the current Name and GoodsCout.
    /// </summary>
    public string ToString(string str)
    {
        return Name + " x" + GoodsCout;
    }
}

public class SynthesisMaterial
{
    public int Id           =   -1;
    public int Amount;
}

/// <summary>
/// A part whose name, description, price, level and buff ID come live from the Parts table. The
/// JsonIgnore attributes keep them out of saved data.
/// </summary>
public class Parts : Items
{
    public int Life;

    public int Positon = -1;

    [JsonIgnore]
    public int Buffid
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Parts", ID.ToString(), "BuffID");}
    }

    [JsonIgnore]
    public int Price
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Parts", ID.ToString(), "Price");}
    }

    [JsonIgnore]
    public int Level
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Parts", ID.ToString(), "Level");}
    }

    [JsonIgnore]
    public override string Description
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Parts", ID.ToString(), "Description");}
    }

    [JsonIgnore]
    public override string Name
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Parts", ID.ToString(), "Name");}
    }

    public Parts()
        : base()
    {
    }

    public Parts(int ID, int count = 1)
    {
        // IDs missing from the Parts table leave the object at its defaults (ID 0, no personal ID,
        // weight 0).
        if(!Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Parts").Contains(ID.ToString()))
            return;

        // Each created part takes the next value of the shared static counter, which Equip also
        // uses.
        this.PersonalID           =   GoodsPersonalId.PartsPersonalId;
        GoodsPersonalId.PartsPersonalId++;
        this.ID                   =   ID;
        this.GoodsCout            =   count;
        this.SyType               =   Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("SynsMenu", ID.ToString(), "SyType");
        GetSynthesisMaterial();
        //重量计算是碎片数量*碎片重量
        foreach (SynthesisMaterial item in synthesisMaterial)
        {
            // Weight sums amount times the material's weight. For example, 2 of a weight-5
            // material plus 3 of a weight-4 material gives 10 + 12 = 22.
            Weight                +=  item.Amount * GameMgr.Get<IItemManager>().GetGoodsFromCsv(item.Id).Weight;
        }
    }
}
/// <summary>
/// Equipment whose table row is keyed by ID - Level*100. For example, ID 1203 at Level 2 reads row
/// 1003. Type and Name can be overridden per instance.
/// </summary>
public class Equip : Items
{
    public int Buffid;
    public int Level;

    [JsonPropertyAttribute]
    private string _type;

    [JsonIgnore]
    public int _level
    {
        get
        {
            if(CheckItemEffective())
                    return 0;
            return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Equip", (ID-this.Level*100).ToString(), "Level");
        }
    }

    [JsonIgnore]
    public int ImgID
    {
        get{return ID- Level*100;}
    }

    /// <summary>
    /// Returns true when the row ID - Level*100 is absent from the Equip table. In that case
    /// _level, FuncPlus and Price give 0, Type gives "Gun", and Func and Description give empty
    /// text.
    /// </summary>
    private bool CheckItemEffective()
    {
        return !Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Equip").Contains((ID-this.Level*100).ToString());
    }
    [JsonIgnore]
    public int FuncPlus
    {
        get
        {
            if(CheckItemEffective())
                return 0;
            return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Equip", (ID-this.Level*100).ToString(), "FuncPlus");
 
        }
    }

    [JsonIgnore]
    public int Price
    {
        get
        {
            if(CheckItemEffective())
                return 0;
            return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Equip", (ID-this.Level*100).ToString(), "Price");
        }
    }

    [JsonIgnore]
    public string Type
    {
        get
        {
            if(CheckItemEffective())
                return "Gun";

            // A stored non-empty _type wins over the table value; the constructors store the table
            // type into it.
            if(_type == "" || _type == null)
                return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Equip", (ID-this.Level*100).ToString(), "Type");
            else
                return _type;
        }
        set
        {
            _type = value;
        }
    }

    [JsonIgnore]
    private string funcCache = null;
    [JsonIgnore]
    public string Func
    {
        get{
            // Func is read once per instance and cached, so a later change to ID or Level does not
            // refresh it.
            if(funcCache == null){
                if(CheckItemEffective()){
                    funcCache = "";
                }else{
                    funcCache = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Equip", (ID-this.Level*100).ToString(), "Func");
                }
            }
            return funcCache;
       }
    }

    [JsonIgnore]
    public override string Description
    {
        get
        {
            if(CheckItemEffective())
                return "";
            string des = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Equip", (ID-this.Level*100).ToString(), "Description");

            Debug.Log(ID + "  " + this.Level + "  " + this.Func);
            // Replaces the <Description> placeholder with the number after ':' in the first Func
            // entry plus FuncPlus * Level. For example, Func "Attack:10|..." with FuncPlus 3 and
            // Level 2 gives 16.
            return des.Replace("<Description>", (Int32.Parse(Func.Split('|')[0].Split(':')[1]) + this.FuncPlus * this.Level).ToString());
        }
    }  
    private string _name;


    public override string Name
    {
        get
        {
            // A stored non-empty _name wins; otherwise the name comes from the row ID - Level*100.
            if(_name == null||_name=="")
                return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Equip", (ID-this.Level*100).ToString(), "Name");
            else
                return _name;
        }
        set{
            _name = value;
        }
    }

    private int rangeMax;

    private int rangeMin;

    public int RangeMax
    {
        get
        {
            // For guns with ID not 0, a range of 0 is loaded lazily from the second AttackRange
            // entry. A table value of 0 keeps it at 0, so the lookup repeats on each read.
            if(Type=="Gun"&&rangeMax==0&&ID!=0)
            {
                try
                {
                    rangeMax    =   int.Parse(Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("Equip",(ID-this.Level*100).ToString(),"AttackRange")[1]);
                }
                catch (Exception e)
                {
                    // If the AttackRange entry is missing or not an integer, the maximum falls
                    // back to 7 and the exception is logged; RangeMin falls back to 4 the same
                    // way.
                    rangeMax    =   7;
                    Debug.LogException(e);
                }
            }
            return rangeMax;
        }
        set
        {
            rangeMax    =   value;
        }
    }
    
    public int RangeMin
    {
        get
        {
            if(Type=="Gun"&&rangeMin==0&&ID!=0)
            {
                try
                {
                    rangeMin = int.Parse(Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetStrings("Equip",(ID-this.Level*100).ToString(),"AttackRange")[0]);

                }
                catch (Exception e)
                {
                    rangeMin = 4;
                    Debug.LogException(e);
                }
            }
            return rangeMin;
        }
        set
        {
            rangeMin    =   value;
        }
    }


    /// <summary>
    /// When the Equip table has an AttackRange column, only HandFight, Throw and Gun items with a
    /// non-empty range take both bounds from it, and other items keep their current ranges. Without
    /// the column, both ranges are set to 0.
    /// </summary>
    public void InitEquipAttackRange()
    {
        if ((Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey2("Equip").Contains("AttackRange")))
        {
            if (Type=="HandFight"||Type=="Throw"||Type=="Gun")
            {
                if ((Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Equip", (ID - this.Level * 100).ToString(), "AttackRange") != ""))
                {
                    RangeMin =Int32.Parse(Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.
                        GetStrings("Equip", (ID - this.Level * 100).ToString(), "AttackRange")[0]);
                    RangeMax = Int32.Parse(Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.
                        GetStrings("Equip",(ID - this.Level * 100).ToString(), "AttackRange")[1]);
                }
            }
        }
        else
        {
            RangeMax    =   0;
            RangeMin    =   0;
        }
        
    }

    public Equip()
    {

    }

    /// <summary>
    /// BuffID, Type, Name and Weight are read from the row of the raw ID, while the properties
    /// above read the row ID - Level*100. With Level 0 both are the same row.
    /// </summary>
    public Equip(int ID, int Level =0 , int count = 1)
    {
        if(!Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.CollectKey1("Equip").Contains(ID.ToString()))
            return;

        this.PersonalID = GoodsPersonalId.PartsPersonalId;
        GoodsPersonalId.PartsPersonalId++;
        this.ID = ID;
        this.Level = Level;
        this.Buffid = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Equip", ID.ToString(), "BuffID");
        this.Type = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Equip", ID.ToString(), "Type");
        this.Name = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Equip", ID.ToString(), "Name");
        this.Weight = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Equip", ID.ToString(), "Weight");
        this.GoodsCout = count;
        this.SyType = Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("SynsMenu", ID.ToString(), "SyType");
        GetSynthesisMaterial();

        this.InitEquipAttackRange();
    }

    public Equip(Equip origin, int count = 1)
    {
        this.PersonalID     = GoodsPersonalId.PartsPersonalId;
        GoodsPersonalId.PartsPersonalId++;
        this.ID             = origin.ID;
        // The copy shares the origin's Characteristic dictionary and tags set, so a change made
        // through either item shows in both.
        this.Characteristic = origin.Characteristic;
        this.synthesisMaterial = new List<SynthesisMaterial>();
        this.SyType         = origin.SyType;
        this.tags           = origin.tags;
        this.Weight         = origin.Weight;
        // Copied ranges can be overwritten by InitEquipAttackRange at the end, which rereads the
        // table when the AttackRange column exists.
        this.RangeMax       = origin.RangeMax;
        this.RangeMin       = origin.RangeMin;
        this.GoodsCout = count;
        this.Level = origin.Level;
        this.Buffid = origin.Buffid;
        this.Type = origin.Type;
        this.Name = origin.Name;
        GetSynthesisMaterial();

        
        this.InitEquipAttackRange();
    }
}

/// <summary>
/// A crafting material whose level, price, description and name are read live from the
/// GameMaterials table. Only ID, weight and count are stored.
/// </summary>
public class Source : Items
{
    [JsonIgnore]
    public int Level
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("GameMaterials", ID.ToString(), "Level");}
    }
    [JsonIgnore]
    public int Price
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("GameMaterials", ID.ToString(), "Price");}
    }
    [JsonIgnore]
    public override string Description
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("GameMaterials", ID.ToString(), "Description");}
    }
    [JsonIgnore]
    public override string Name
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("GameMaterials", ID.ToString(), "Name");}
    }

    /// <summary>
    /// Unlike the base constructor, this loads no recipe materials, tags or characteristics.
    /// </summary>
    public Source(int ID, int GoodsCout)
    {
        this.ID             =   ID;
        this.Weight         =   Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("GameMaterials", ID.ToString(), "Weight");
        this.GoodsCout      =   GoodsCout;
    }
}

public class Food : Items
{
    public string taste;

    [JsonIgnore]
    public string FullName
    {
        // Picks the localized quality wording from Plus: 0 is average, 1 is great, 2 is legend,
        // and any other value falls back to average. A missing Plus is first stored as 0, so
        // reading this changes Characteristic.
        get{
            System.Text.StringBuilder fullName = new System.Text.StringBuilder();
            if(!this.Characteristic.ContainsKey("Plus"))
                this.Characteristic["Plus"] = 0;
            var plus = this.Characteristic["Plus"];
            if (0f.Equals(plus))
            {
                fullName.Append(IxraTor.Utilities.Singleton<Localization>.Instance.Format("ItemManager_Average", Name));

            }
            else if (1f.Equals(plus))
            {

                fullName.Append(IxraTor.Utilities.Singleton<Localization>.Instance.Format("ItemManager_Great", Name));

            }
            else if (2f.Equals(plus))
            {
                fullName.Append(IxraTor.Utilities.Singleton<Localization>.Instance.Format("ItemManager_Legend", Name));
            }
            else
            {
                fullName.Append(IxraTor.Utilities.Singleton<Localization>.Instance.Format("ItemManager_Average", Name));
            }

            return fullName.ToString();
        }
    }

    [JsonIgnore]
    public override string Description
    {
        get
        {
            // Food 16000 uses the unknown-food text; both texts are formatted with HungryReduce
            // and MoodReduce.
            if(ID == 16000)
            {
                return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Food", ID.ToString(), "Description") + " " + string.Format( Utilities.Singleton<Localization>.Instance.GetText("ItemManager_UnknownFood"), HungryReduce, MoodReduce);
            }

            return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Food", ID.ToString(), "Description") + " " + string.Format( Utilities.Singleton<Localization>.Instance.GetText("ItemManager_Food"), HungryReduce, MoodReduce);
        }
    }

    [JsonIgnore]
    public override string Name
    {
        get{return Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString("Food", ID.ToString(), "Name");}
    }

    [JsonIgnore]
    public int HungryReduce
    {
        get
        {
            // A missing Mass is stored as 0; the value is Mass rounded to an integer, halved first
            // for food 16000.
            if(!this.Characteristic.ContainsKey("Mass"))
                Characteristic["Mass"] = 0;
        
            if(ID == 16000)
            {
                return (Mathf.RoundToInt(this.Characteristic["Mass"] / 2f));
            }


            return (Mathf.RoundToInt( this.Characteristic["Mass"]));
        }
    }

    [JsonIgnore]
    public int MoodReduce
    {
        get
        {
            
            if(!this.Characteristic.ContainsKey("Quality"))
                Characteristic["Quality"] = 0;
                        
            if(!this.Characteristic.ContainsKey("Plus"))
                Characteristic["Plus"] = 0;

            if(!this.Characteristic.ContainsKey("Count"))
                Characteristic["Count"] = 2;            
            // The value is (Quality + (Count - 1) * CookCountRate1) * (100 + Plus *
            // CookCountRate2) / 100. For example, Quality 10, Count 2, rate1 5, Plus 1 and rate2
            // 20 give (10 + 5) * 120 / 100 = 18. Missing keys default to Quality 0, Plus 0 and
            // Count 2 and are written back.
            var value = (this.Characteristic["Quality"] + (this.Characteristic["Count"] -1) *  Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "CookCountRate1", "Value")) * (100f + this.Characteristic["Plus"] * Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetFloat("Base", "CookCountRate2","Value")) / 100;
            if(ID == 16000)
            {
                return Mathf.RoundToInt(value / 2f);
            }

            return Mathf.RoundToInt( value);
        }
    }

    public Food()
        : base()
    {
    }

    public Food(int ID, int GoodsCout = 1)
    {
        this.ID             =   ID;
        this.Weight         =   Utilities.MonoSingleton<App.Common.Data>.Instance.TableAgent.GetInt("Food", ID.ToString(), "Weight");
        this.GoodsCout      =   GoodsCout;

        // On a new food the characteristics start empty, so this reads Quality 0, Plus 0 and Count
        // 2, giving CookCountRate1 rounded (halved for 16000). The call also leaves those three
        // keys in Characteristic.
        if(MoodReduce < 0)
        {
            if(Characteristic.ContainsKey("ItemBuff_DontAutoEat"))
            {
                Characteristic["ItemBuff_DontAutoEat"]=0;
            }
            else
            Characteristic.Add("ItemBuff_DontAutoEat",0);
        }
        
        GetTags("Food");
    }

    public Food(Food origin, int count)
    {
        this.ID             =   origin.ID;
        // The copy shares the origin's Characteristic, recipe list and tag set. The same-ID tags
        // added below are already present, so the shared set does not change.
        this.Characteristic = origin.Characteristic;
        this.synthesisMaterial = origin.synthesisMaterial;
        this.SyType         = origin.SyType;
        this.tags           = origin.tags;
        this.Weight         = origin.Weight;
        this.GoodsCout      = count;

        GetTags("Food");
        this.taste          = origin.taste;
    }
}

/// <summary>
/// Static counter shared by every Parts and Equip construction; it starts at 0 and only increases.
/// </summary>
public class GoodsPersonalId
{
    public static int PartsPersonalId;
}
