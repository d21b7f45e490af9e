/*
 * Declares level-up, repair and cart unlock or switch operations, most reporting success.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public interface ISystemLevelUp
{
    bool FlexibleRepair(int _amount, int _price);

    bool LevelUP(int LevelUPID);

    int GetCurrentLevel();

    bool UnlockCart(int ID);

    bool SwitchCart(int ID);
    /// <summary>
    /// This overload adds an explicit needConsume flag.
    /// </summary>
    bool SwitchCart(int ID, bool needConsume);

    LevelUpData GetLevelUpData();
}
