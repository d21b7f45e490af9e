/// <summary>
/// Bundles a team id string with a StockInfo; the constructor sets both public fields.
/// </summary>
public class DungeonTrophyArgs
{
	public DungeonTrophyArgs(string _teamId, StockInfo _allTrophy)
	{
		this.teamId = _teamId;
		this.allTrophy = _allTrophy;
	}

	public string teamId;

	public StockInfo allTrophy;
}
