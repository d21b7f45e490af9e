/// <summary>
/// Exposes ArchivementRoundData and a bool-returning TryUnlockArchive keyed by a string id.
/// </summary>
public interface IArchivementManager
{
    ArchivementRoundData GetArchivementRoundData();
    bool TryUnlockArchive(string id);
}
