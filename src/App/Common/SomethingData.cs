using UnityEngine;

namespace App.Common
{
    /// <summary>
    /// 环境与车辆位置
    /// </summary>
    public class SomethingData : GameDataBase
    {
        /// <summary>
        /// 当前环境：0白天 1黄昏 2夜晚
        /// </summary>
        public int NowEnvironmental;

        /// <summary>
        /// 是否前往营地
        /// </summary>
        public int ToCamp;

        public Vector3 Car;

        public Vector3 End;
    }

    /// <summary>
    /// 当前所在地区与临时任务
    /// </summary>
    public class NowData : GameDataBase
    {
        public Region NowRegion = new Region();

        public System.Collections.Generic.List<TempMission> TempMissions = new System.Collections.Generic.List<TempMission>();
    }
}
