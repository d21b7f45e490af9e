/*
 * Declares travel event state: lists of event ids and AAEvent lists, a calculation step, and
 * filtered event list getters.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
public interface ITravel
{
    List<string> InitEvent { get; }//地图进入后 触发事件

    List<string> InitSpecialEvent { get; }//SpecialEvents 特殊事件

    List<AAEvent> PersonnelEventList { get; }

    List<AAEvent> AutoTireEventList { get; }

    List<AAEvent> AutoEngineEventList { get; }

    void Calculation();

    /// <summary>
    /// Each of the three list getters takes a float correction value and returns a List of AAEvent.
    /// </summary>
    List<AAEvent> GetEngineEventList(float correctionValue);

    List<AAEvent> GetPeopleEventList(float correctionValue);

    List<AAEvent> GetTireEventList(float correctionValue);

    void LoseTire(int ID);

    int EffectTemp();
}
