/*
 * Declares synthesis operations: menu lookup and listing, scroll-position helpers for a Scrollbar,
 * success percentages, and crafting, learning and cost steps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public interface ISynthesisController
{
    int HaveSynsMenu(string goodsID);
    /// <summary>
    /// needWeight defaults to true, and Type filters by a string.
    /// </summary>
    List<SynthesisModel.SynWeightPositon> GetList(List<SynthesisModel.SynWeightPositon> synthesisModel, string Type, bool needWeight = true);
    float JumpTo(Scrollbar scrollbar, int positon, int all);
    float JumpOverSector(float cellY, int cellCount, float ViewY, int position);
    float GetPercentage(int ID, float Rate = 1f);
    float GetLearnPercentage(int ID);//for一次性书籍
    /// <summary>
    /// Returns success as a bool and reports extra levels through PlusLevel.
    /// </summary>
    bool CraftSynthesis(int id, int cout, float Percentage, out int PlusLevel);
    bool LearnSynthesis(int id, float Percentage, int BookCount);
    void SynthesisCost(int id, int cout);
    void GetRandomMenu();
    bool IsAllSynsMenu();
}
