/*
 * One row of the Objects table. The name is read from the table by ID on each access and is left
 * out of JSON.
 */
using IxraTor.Utilities;
using Newtonsoft.Json;

/// <summary>
/// Objects表（物品）的一行
/// </summary>
public class Objects
{
    /// <summary>
    /// 物品ID（表的键）
    /// </summary>
    public int ID;

    [JsonIgnore]
    public string Name
    {
        get { return MonoSingleton<App.Common.Data>.Instance.TableAgent.GetString(nameof(Objects), ID.ToString(), "Name"); }
    }
}
