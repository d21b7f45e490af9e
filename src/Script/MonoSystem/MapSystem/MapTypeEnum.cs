/// <summary>
/// The two map kinds: Ground and Underground.
/// </summary>
public enum MapTypeEnum
{
    Ground,
    Underground,
}
