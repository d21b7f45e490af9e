/*
 * Serializable pair of an item ID and a count; Clone returns a new instance with both values
 * copied.
 */
using App.Common;

[System.Serializable]
public class ItemStack
{
    public int ID;
    public int GoodsCout;
    public ItemStack(int goodsType, int goodsCount)
    {
        ID = goodsType;
        GoodsCout = goodsCount;
    }

    public ItemStack Clone()
    {
        return new ItemStack(ID, GoodsCout);
    }

    public string ToString(string name)
    {
        // Yields the table text looked up for this ID, followed by ":" and the count.
        return Data.Instance.TableAgent.GetString(name, ID.ToString(), "Description") + ":" + GoodsCout.ToString();
    }

}
