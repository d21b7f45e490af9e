/*
 * Draws percentage values without replacement from shuffled pools, so that low values are not
 * repeated too often. Each pool is refilled once it is empty, and each value is then returned
 * exactly once per cycle. The passive pool starts at the table's BottomGuardRandom value, while
 * the attack pool starts at 0; both end at 99.
 */
using IxraTor.Core;
using IxraTor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using App.Event;
using App.Test;
using App.Common;
using UnityEngine;

public interface IRandomPro
{
    /// <summary>
    /// passive 防止触发概率过低的可行性（测试-1）
    /// </summary>
    public int GetPro(int par);
    /// <summary>
    /// attack 防止触发概率过低的可行性（测试-2）
    /// </summary>
    public int GetProAttack(int par);



    public List<int> RandomNumbers { get; set; }
    public List<RandomPro.RandomDistance> TakeAwayNumbers { get; set; }

}
public class RandomPro : LogicModuleBase, IRandomPro
{
    /// <summary>
    /// Exclusive upper bound of both pools.
    /// </summary>
    int _number = 100;

    /// <summary>
    /// Public and shared, so outside code can change the pending passive pool between draws.
    /// </summary>
    public List<int> RandomNumbers { get; set; }
    public List<RandomDistance> TakeAwayNumbers { get; set; }

    List<int> _randomNumbersAttack;

    public override void Awake()
    {
        RandomNumbers = new List<int>();
        TakeAwayNumbers = new List<RandomDistance>();
        _randomNumbersAttack = new List<int>();
    }

    public int GetPro(int par)
    {
        if (RandomNumbers.Count <= 0)
        {
            // Refills with BottomGuardRandom up to 99; with a floor of 20, for example, a cycle
            // returns each of 20..99 once.
            for (int i = Data.Instance.TableAgent.GetInt("Base", "BottomGuardRandom", "Value"); i < _number; i++)
            {
                RandomNumbers.Add(i);
            }
        }
        // Unity's integer Random.Range excludes its upper bound, so any index in the list can be
        // chosen.
        int number = UnityEngine.Random.Range(0, RandomNumbers.Count);
        int selectNum = RandomNumbers[number];
        // The values in the pool are unique, so this removes exactly the drawn element.
        for (int i = RandomNumbers.Count - 1; i >= 0; i--)
        {
            if (RandomNumbers[i] == selectNum)
            {
                RandomNumbers.RemoveAt(i);
                break;
            }
        }
        return selectNum;
    }
    public int GetProAttack(int par)
    {
        if(_randomNumbersAttack.Count <= 0)
        {
            // Unlike the passive pool, the attack pool covers the full range 0..99.
            for (int i = 0; i < _number; i++)
            {
                _randomNumbersAttack.Add(i);
            }
        }
        int number = UnityEngine.Random.Range(0, _randomNumbersAttack.Count);
        int selectNum = _randomNumbersAttack[number];
        for (int i = _randomNumbersAttack.Count - 1; i >= 0; i--)
        {
            if (_randomNumbersAttack[i] == selectNum)
            {
                _randomNumbersAttack.RemoveAt(i);
                break;
            }
        }
        return selectNum;
    }

    /// <summary>
    /// Pairs a distance with a probability number; it is the element type of TakeAwayNumbers.
    /// </summary>
    public class RandomDistance
    {
        public int Distance;
        public int ProNumber;
        public RandomDistance(int distance, int proNumber)
        {
            Distance = distance;
            ProNumber = proNumber;
        }
    }
}
