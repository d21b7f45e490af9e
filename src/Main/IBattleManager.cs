/*
 * Contract for the battle service: creating a battle from an id list with arguments or from a
 * BattleArg, advancing it, and resolving shots, throws and close combat. It also covers querying
 * current enemy figures and ending the battle in loss. Several actions return their display text
 * through an out string.
 */
using System.Collections.Generic;

public interface IBattleManager
{
    string AttentionFixEnemyValue(int RealValue);
    int FallBackRate(int Infection, int TotalRate);
    CurrentBattle GetCurrentBattle();
    List<int> GetCurrentShotID();
    void CreateBattle(List<int> a, object args);
    void CreateBattle(BattleArg arg);
    int BattleValueFix();
    int CurEneShootNum();
    int CurEneAccuracy();
    int CurEneShootDamage(out string Text);
    void PushForward(bool defend = false, int SpeedPlus = 1);
    void PushToClose();
    void TryAffectPeople(Personal p);
    void CloseCombat(out string Text);
    void PeopleShoot(int BattlePersonID, out string Text);
    void PeopleThrow(int BattlePersonID, out string Text);
    void CheckDieOfZombie();
    void BattleLost();
    void SelfCityLose(string selfcity = "");
    int GetAllShootBullet();
    bool AllShoot();
    bool IsHuman(string args);
    int SpecialArgs(string args);
    bool EnemyShoot(out string Text, bool Defend = false);
}
