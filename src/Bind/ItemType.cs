/// <summary>
/// 特定物品的ID
/// </summary>
public enum ItemType
{
    金币 = 1006
}
