/*
 * Filled by SynthesisController.GetList: each entry gets its materials and its index in the
 * returned list. Each material gets its stock check, its whole-craft limit and the index of its
 * own recipe entry.
 */
using System.Collections.Generic;

/// <summary>
/// 合成界面的数据
/// </summary>
public class SynthesisModel
{
    /// <summary>
    /// 合成列表的一项：要合成的物品、它的材料和在列表中的位置
    /// </summary>
    public class SynWeightPositon
    {
        public Items YourGoods;

        public List<BoolSynMarities> SynMarities = new List<BoolSynMarities>();

        public int Position;
    }

    /// <summary>
    /// 一种合成材料：需要的数量、现有的够不够、最多能合成几次，以及点击时跳到合成列表的位置（-1为不跳）
    /// </summary>
    public class BoolSynMarities
    {
        public int ID;

        public bool Can;

        public int Cout;

        public int JumpPosition = -1;

        public int maxCraftCount;
    }
}
