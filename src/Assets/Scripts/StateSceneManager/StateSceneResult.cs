/*
 * Derives read-only results from the parameter group it shares with StateSceneManager, and every
 * 10 game minutes rerolls the base infection value from the Base table. The other getters read
 * single parameters or test which parameter names exist.
 */
using App.Common;
using UnityEngine;

/// <summary>
/// 状态结算 - 负责地图状态参数的实时计算和结果汇总
/// 包括感染值的动态波动（基础感染值 + 城市感染值）
/// </summary>
public class StateSceneResult
{
    private StateSceneData _stateData;

    public StateSceneResult(StateSceneData stateData)
    {
        _stateData = stateData;
        GameMgr.Get<IGameTimer>().RegisterTimeRepeat(UpdateSceneParams, GameDateTime.ByMinutes(10));
    }

    /// <summary>
    /// 每10分钟更新一次感染值 - 在配置范围内随机浮动
    /// </summary>
    private bool UpdateSceneParams(GameDateTime arg)
    {
        // The Value text is split on '_' into min and max. Adding 1 makes Random.Range's exclusive
        // int maximum inclusive, so 3_7 gives 3 to 7, stored under key Default. Text without two
        // integer parts makes int.Parse or the index throw.
        _stateData.StateParams.SetParamsValue(StateParamsString.InfectionValue,
            UnityEngine.Random.Range(int.Parse(Data.Instance.TableAgent.GetString("Base", "DefultIncidenceOfInfection", "Value").Split('_')[0]),
            int.Parse(Data.Instance.TableAgent.GetString("Base", "DefultIncidenceOfInfection", "Value").Split('_')[1]) + 1), "Default");
        return true;
    }

    /// <summary>
    /// 计算最终感染值 = 基础感染值 + 城市感染值（保证非负）
    /// </summary>
    public int GetInfectionValueResult()
    {
        int infectionValue = 0;
        int cityValue = 0;
        int biasValue = 0;
        _stateData.StateParams.TryGetParamsValue(StateParamsString.InfectionValue, out infectionValue);
        _stateData.StateParams.TryGetParamsValue(StateParamsString.CityInfectionValue, out cityValue);
        _stateData.StateParams.TryGetParamsValue(StateParamsString.InfectionValueBias, out biasValue);
        // Clamped at zero: an infection value of 3 with a city value of -5 gives 0.
        return Mathf.Max(0, infectionValue + cityValue);
    }

    public bool GetIsUnderground()
    {
        // Underground when Subway is set, or when Road and Mount are both set.
        return _stateData.StateParams.TryGetParamsValue("Subway", out _)
            || (_stateData.StateParams.TryGetParamsValue("Road", out _)
            && _stateData.StateParams.TryGetParamsValue("Mount", out _));
    }

    /// <summary>
    /// 获取地图影响力值
    /// </summary>
    public int GetMapAffectPower()
    {
        _stateData.StateParams.TryGetParamsValue("Power", out int num);
        return num;
    }

    /// <summary>
    /// 获取地图影响力加成
    /// </summary>
    public int GetMapAffectPowerPlus()
    {
        _stateData.StateParams.TryGetParamsValue("PowerPlus", out int num);
        return num;
    }

    public int GetMapAffectTemperature()
    {
        _stateData.StateParams.TryGetParamsValue("TemperatureEffect", out int num);
        return num;
    }

    /// <summary>
    /// 获取地图特殊效果描述（如无法扎营）
    /// </summary>
    public string GetSpecialEffect()
    {
        // Only CantCamp is checked; otherwise the text for Key_None is returned.
        if (_stateData.StateParams.TryGetParamsValue("CantCamp", out _))
        {
            return Localization.Instance.GetText("StateSceneResult_CanotCamp");
        }

        return Localization.Instance.GetText("Key_None");
    }
}
