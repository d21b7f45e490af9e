using System;

public interface IAreaItemManager
{
    bool TryTrackHunt();
    FishingData FishingData { get; }
    void InitFishingData(Action interruptAtion);
    void EndFishing();
    void UseRod();
    void Collect();
    bool Unlocked(string regionName, string str, int id);
}
