/*
 * Declares the people module that other code reaches through GameMgr.Get<IPeopleManager>(). It
 * gives access to the people data and to single people by ID. It also groups operations for
 * removing people, buffs, team status, talk, likes toward cities and events, attitudes between
 * people, and debug actions.
 */
using System.Collections.Generic;

public interface IPeopleManager
{
    PeopleData Getpeople();
    Personal GetPeopleByID(int id);
    void MovePeople(int id, bool next);
    /// <summary>
    /// Deletepeople takes an index, while TryDeletePeople takes a people ID and reports success;
    /// both default method to 0.
    /// </summary>
    void Deletepeople(int index, int method = 0);
    bool TryDeletePeople(int peopleId, int method = 0);
    void CreatePeopleBuff(Personal b, List<int> pointList, out List<int> BuffIDs);
    void GenBuff(Personal b, List<int> BuffIDs);
    void GetBuffSelections(Personal b, List<int> pointList, int Count, out Dictionary<int, List<int>> BuffIDsPrepare);
    bool AddBuff(Personal b, int BuffID);
    void ChageStatus(bool IsSingle, int Type, int Value = -1);
    bool TeamHasStatus(int ID);
    void PeopleTalk(int i, bool InCamp = false);
    bool TryLikeCity(int Poss, bool Like, string Reason, CityData cityData, int map = -1, int hero = -1);
    bool TryLikeCurCity(int Poss, bool Like, string Reason, int hero = -1);
    void TryLikeEvent(int TemplateID, bool Like, int Poss = 100);
    void TryLikeEvent(int TemplateID, int PeopleID, bool Like, int Poss = 100);
    void ChangePeopleToPeopleAttitute(Personal peopleFrom, Personal peopleTo, int Attitude);
    bool PeopleLove_Debug();
    bool PeopleBreakUp_Debug();
    void PeopleChangeGender_Debug(Personal person);
    void PeopleFirstAttitude(Personal peopleFrom, Personal peopleTo, bool Hint = false);
    void CalmPeople(Personal pFrom, Personal pTo);
    bool TryMakeLove();
    /// <summary>
    /// Returns a bool and also fills a list of friend IDs and a name string through out parameters.
    /// </summary>
    bool TryGetOldFriend(int peopleID, out List<int> friendsID, out string friendsNameList);
    bool CheckHappyEffective(Personal peopleFrom, Personal peopleTo);
    bool SellPeople(string Text, int Charm, int SellRate, int Moral);
}
