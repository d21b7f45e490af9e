/*
 * Contract for hunting and fishing: hunt steps from start to end, fishing setup with an interrupt
 * callback, and an unlock check.
 */
using System;

public interface IAreaItemManager
{
    HuntData HuntData { get; }
    void StartHunt();
    bool Approach();
    float GetCurrentShootRate();
    bool Shoot();
    bool HoldBreath();
    void EndHunt();
    bool TryTrackHunt();
    FishingData FishingData { get; }
    void InitFishingData(Action interruptAtion);
    void EndFishing();
    void UseRod();
    void Collect();
    bool Unlocked(string regionName, string str, int id);
}
