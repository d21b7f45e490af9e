/*
 * Declares the mission operations: listing, fetching by id and faction, aborting, ending per city,
 * picking or finding ids, adding missions and checking id legality.
 */
using System.Collections.Generic;

public interface IMissionManager
{
    List<int> FinishCity { get; }
    List<Mission> GetMissionList();
    Mission GetMission(int id, string fractionID);
    void AbortMission(int id);
    void MissionEnd(int cityid);
    string GetTableName(int ID);
    int PickMissionId();
    int ClosetMissionID();
    bool ExistAvailableMission();
    void AddMission(Mission m);
    bool CheckMissionIDLegal(int missionID);
}
