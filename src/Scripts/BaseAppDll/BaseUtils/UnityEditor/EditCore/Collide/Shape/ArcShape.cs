/*
 * Models a curved path segment as a ring sector around center, sweeping counterclockwise from from
 * to to. Its geometry is derived on demand: the midline radius comes from from, the sweep from the
 * signed angle between the two ends, and the inner and outer radii from width.
 * CheckCollideNoEnable records where a movement segment crosses the outer arc, the inner arc and
 * any end caps selected by sideState, using RectShape.CheckEdge for the straight caps.
 * CheckIncludeNoEnable tests distance to the sector. reversed flips the travel direction used by
 * GetPosition, the mesh corners and which end counts as the border.
 */
using System.Collections.Generic;
using UnityEngine;

#region Alias
#pragma warning disable
using Vector2 = UnityEngine.Vector2;
#pragma warning restore
#endregion

/// <summary>
/// 路径中的弧形段：圆心center，从from逆时针到to，宽width；reversed表示路径沿顺时针从to走向from
/// </summary>
[System.Serializable]
public class ArcShape : CollideShapes
{
    public Vector2 center;
    /// <summary>
    /// 弧线（路径中线）逆时针方向的起点
    /// </summary>
    public Vector2 from;
    /// <summary>
    /// 弧线（路径中线）逆时针方向的终点
    /// </summary>
    public Vector2 to;
    public float width;
    /// <summary>
    /// 哪一端是区域的边界：To为路径靠前一端，From为路径靠后一端
    /// </summary>
    public SideState sideState;
    /// <summary>
    /// When true, GetPosition runs from to back to from, and the top and bottom mesh radii swap.
    /// </summary>
    public bool reversed;

    public ArcShape(Vector2 center, Vector2 from, Vector2 to, float width, SideState sideState = SideState.None, bool reversed = false)
    {
        this.center = center;
        this.from = from;
        this.to = to;
        this.width = width;
        this.sideState = sideState;
        this.reversed = reversed;
    }

    /// <summary>
    /// 路径中线的半径
    /// </summary>
    public float radius => (from - center).magnitude;

    /// <summary>
    /// 弧所张的角度（逆时针，度）
    /// </summary>
    private float Angle
    {
        get
        {
            float angle = Vector2.SignedAngle(from - center, to - center);
            // Maps the signed angle into the 0 to 360 range: -90 becomes 270, a three-quarter turn
            // counterclockwise.
            return angle >= 0 ? angle : angle + 360;
        }
    }

    private float OuterRadius => radius + width / 2;

    /// <summary>
    /// Clamped at 0, so a width over twice the radius gives a full disc instead of a negative
    /// radius.
    /// </summary>
    private float InnerRadius => Mathf.Max(radius - width / 2, 0);

    /// <summary>
    /// 网格上沿（uv的0边）所在的半径：始终为路径前进方向的右侧
    /// </summary>
    private float TopRadius => reversed ? InnerRadius : OuterRadius;

    private float BottomRadius => reversed ? OuterRadius : InnerRadius;

    public Vector2 lt => AtRadius(from, TopRadius);

    public Vector2 lb => AtRadius(from, BottomRadius);

    public Vector2 rt => AtRadius(to, TopRadius);

    public Vector2 rb => AtRadius(to, BottomRadius);

    /// <summary>
    /// Arc length is radius times the angle in radians: radius 10 and 90 degrees give about 15.7.
    /// </summary>
    public override float Length => radius * Angle * Mathf.Deg2Rad;

    public override Vector2 GetPosition(float t)
    {
        if (reversed)
        {
            // Rotates clockwise from to by the fraction t of the sweep, so t 0 is at to and t 1 is
            // at from.
            return center + RotateDegree(to - center, -Angle * t);
        }
        return center + RotateDegree(from - center, Angle * t);
    }

    public override void CheckCollide(Vector2 start, Vector2 end, List<KeyValuePair<bool, Vector2>> points)
    {
        if (enabled)
        {
            CheckCollideNoEnable(start, end, points);
        }
    }

    public override void CheckCollideNoEnable(Vector2 start, Vector2 end, List<KeyValuePair<bool, Vector2>> points)
    {
        //外弧：进入外圆即进入区域
        CheckArc(start, end, center, AtRadius(from, OuterRadius), AtRadius(to, OuterRadius), true, points);
        //内弧：进入内圆即离开区域
        if (InnerRadius > 0)
        {
            CheckArc(start, end, center, AtRadius(from, InnerRadius), AtRadius(to, InnerRadius), false, points);
        }

        Vector2 fromDir = from - center;
        Vector2 toDir = to - center;
        //from端的外法线为顺时针切线方向，to端为逆时针切线方向
        bool fromIsBorder = reversed
            ? sideState == SideState.From || sideState == SideState.Both
            : sideState == SideState.To || sideState == SideState.Both;
        bool toIsBorder = reversed
            ? sideState == SideState.To || sideState == SideState.Both
            : sideState == SideState.From || sideState == SideState.Both;
        if (fromIsBorder)
        {
            // The cap lies on the radial line through from and spans the inner to the outer
            // radius.
            RectShape.CheckEdge(start, end, AtRadius(from, InnerRadius), AtRadius(from, OuterRadius), new Vector2(fromDir.y, -fromDir.x), points);
        }
        if (toIsBorder)
        {
            RectShape.CheckEdge(start, end, AtRadius(to, InnerRadius), AtRadius(to, OuterRadius), new Vector2(-toDir.y, toDir.x), points);
        }
    }

    public override bool CheckInclude(Vector2 point)
    {
        return enabled && CheckIncludeNoEnable(point);
    }

    public override bool CheckIncludeNoEnable(Vector2 point)
    {
        return CheckIncludeNoEnable(point, 0);
    }

    /// <summary>
    /// 以point为圆心、range为半径的圆是否与本段相交
    /// </summary>
    public override bool CheckIncludeNoEnable(Vector2 point, float range)
    {
        if (InAngle(point))
        {
            float distance = (point - center).magnitude;
            // Radial distance outside the ring, zero inside: with radii 4 and 6, points at 7 and
            // at 3 are each 1 outside.
            float outside = Mathf.Max(0, Mathf.Max(distance - OuterRadius, InnerRadius - distance));
            return outside <= range;
        }
        // Outside the sweep only the two straight end caps can be close, so their point-to-segment
        // distances decide.
        return DistanceToSegment(point, AtRadius(from, InnerRadius), AtRadius(from, OuterRadius)) <= range
            || DistanceToSegment(point, AtRadius(to, InnerRadius), AtRadius(to, OuterRadius)) <= range;
    }

    private bool InAngle(Vector2 point)
    {
        if ((point - center).sqrMagnitude < float.Epsilon)
        {
            // The center has no direction, so it counts as outside the sweep.
            return false;
        }
        float angle = Vector2.SignedAngle(from - center, point - center);
        if (angle < 0)
        {
            angle += 360;
        }
        // The angle is measured counterclockwise from from, and the point is inside when that
        // angle does not pass the sweep.
        return angle <= Angle;
    }

    private Vector2 AtRadius(Vector2 point, float length)
    {
        return center + (point - center).normalized * length;
    }

    private static Vector2 RotateDegree(Vector2 v, float degree)
    {
        float rad = degree * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad);
        float sin = Mathf.Sin(rad);
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    private static float DistanceToSegment(Vector2 point, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        // The projection is clamped to the segment; a zero-length segment measures the distance to
        // a.
        float t = ab.sqrMagnitude < float.Epsilon ? 0 : Mathf.Clamp01(Vector2.Dot(point - a, ab) / ab.sqrMagnitude);
        return Vector2.Distance(point, a + ab * t);
    }
}
