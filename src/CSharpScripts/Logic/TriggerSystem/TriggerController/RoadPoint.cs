/*
 * Describes one end of a road as a serializable value: either a city, identified by cityID, or a
 * point on an existing road, identified by roadId and pos. IsValid decides whether an end has been
 * picked at all. Equality, hashing and the == and != operators all look only at the fields that
 * matter for the current roadType, so two City ends with the same cityID are equal even when their
 * pos differs.
 */
using System;
using UnityEngine;

/// <summary>
///     道路的端点：可以是一座城市，也可以是已有道路上的一点。
/// </summary>
[Serializable]
public struct RoadPoint : IEquatable<RoadPoint>
{
    /// <summary>
    /// Road has the same underlying value as RoadPoint, so both names compare equal and serialize
    /// as the same number.
    /// </summary>
    public enum RoadPointType
    {
        /// <summary>
        ///     未选择（default 的端点无效）
        /// </summary>
        None,

        /// <summary>
        ///     城市
        /// </summary>
        City,

        /// <summary>
        ///     已有道路上的一点
        /// </summary>
        RoadPoint,

        /// <summary>
        ///     同 RoadPoint（旧名）
        /// </summary>
        Road = RoadPoint
    }

    [SerializeField] public RoadPointType roadType;

    /// <summary>
    ///     端点为城市时的城市ID
    /// </summary>
    [SerializeField] public int cityID;

    /// <summary>
    ///     端点在道路上时，该道路的TriggerID
    /// </summary>
    [SerializeField] public int roadId;

    /// <summary>
    ///     端点的地图坐标
    /// </summary>
    [SerializeField] public Vector2 pos;

    /// <summary>
    ///     是否已选定有效的端点
    /// </summary>
    public bool IsValid()
    {
        switch (roadType)
        {
            case RoadPointType.City:
                return true;
            case RoadPointType.RoadPoint:
                // A road end needs a positive road TriggerID; roadId 0 or below counts as not
                // chosen.
                return roadId > 0;
            default:
                return false;
        }
    }

    public bool Equals(RoadPoint other)
    {
        if (roadType != other.roadType)
        {
            return false;
        }

        switch (roadType)
        {
            case RoadPointType.City:
                return cityID == other.cityID;
            case RoadPointType.RoadPoint:
                // Road ends also compare pos, so two different points on the same road stay
                // distinct.
                return roadId == other.roadId && pos == other.pos;
            default:
                // Ends of type None with matching type are equal whatever their other fields hold.
                return true;
        }
    }

    public override bool Equals(object obj)
    {
        return obj is RoadPoint other && Equals(other);
    }

    public override int GetHashCode()
    {
        switch (roadType)
        {
            case RoadPointType.City:
                // The hash uses only fields that Equals compares; road ends leave out pos, so
                // points on one road share a hash while Equals still separates them.
                return ((int)roadType * 397) ^ cityID;
            case RoadPointType.RoadPoint:
                return ((int)roadType * 397) ^ roadId;
            default:
                return 0;
        }
    }

    public static bool operator ==(RoadPoint a, RoadPoint b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(RoadPoint a, RoadPoint b)
    {
        return !a.Equals(b);
    }
}
