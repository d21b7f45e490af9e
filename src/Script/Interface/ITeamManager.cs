/*
 * Declares team-wide queries returning integer skill totals, along with moral-event hooks and
 * political and message points.
 */
using UnityEngine;
public interface ITeamManager
{
    int GetTeamBattle();
    int GetTeamAttention();
    int GetTeamAccuracy();
    int GetTeamEloquence();
    int GetTeamCraft();
    int GetTeamIntelligence();
    int GetTeamCook();
    int GetTeamFising();
    int GetTeamCollect();
    int GetTeamHunt();
    int GetTeamMorality();
    int GetCurrentEventPeopleID();

    void TryMoralEvent(bool IsAdd);
    void ResetMoralEvent();
    int GetTeamBarginAdd();
    int GetTeamUnstable();
    PoliticPoint GetPoliticPoint();

    MessagePoint GetMessagePoint();

}
