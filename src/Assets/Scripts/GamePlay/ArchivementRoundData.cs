/// <summary>
/// 本局成就统计
/// </summary>
public class ArchivementRoundData : GameDataBase
{
    /// <summary>
    /// Each instance starts with its own empty PlayerStatus for this round's achievement tracking.
    /// </summary>
    public ArchivementMono.PlayerStatus PlayerRoundStatus = new ArchivementMono.PlayerStatus();
}
