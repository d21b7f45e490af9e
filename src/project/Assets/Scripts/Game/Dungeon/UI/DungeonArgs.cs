/// <summary>
/// 打开地牢准备界面的参数：从哪座城市进入哪个地牢
/// </summary>
public class DungeonArgs
{
    public int cityId;
    public int dungeonId;

    /// <summary>
    /// Starts both IDs at -1 rather than the field default of 0.
    /// </summary>
    public DungeonArgs()
    {
        cityId = -1;
        dungeonId = -1;
    }

    public DungeonArgs(int cityId, int dungeonId)
    {
        this.cityId = cityId;
        this.dungeonId = dungeonId;
    }
}
