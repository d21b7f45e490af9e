/*
 * Models a straight path segment as a rectangle of the given width around the line from from to
 * to. The corners come from the unit left normal of to minus from, so changing either endpoint or
 * the width moves all of them. CheckCollideNoEnable records where a movement segment crosses the
 * two long sides and the end sides selected by sideState. Each side has an outward normal that
 * decides entry or exit, and ArcShape reuses CheckEdge for its end caps. CheckIncludeNoEnable
 * measures how far a point lies outside the rectangle.
 */
using System.Collections.Generic;
using UnityEngine;

#region Alias
#pragma warning disable
using Vector2 = UnityEngine.Vector2;
#pragma warning restore
#endregion

/// <summary>
/// 路径中的直线段：沿路径从to走向from，宽width
/// </summary>
[System.Serializable]
public class RectShape : CollideShapes
{
    /// <summary>
    /// 路径上靠后的端点
    /// </summary>
    public Vector2 from;
    /// <summary>
    /// 路径上靠前的端点
    /// </summary>
    public Vector2 to;
    public float width;
    /// <summary>
    /// 哪一端是区域的边界：To为靠前一端（to），From为靠后一端（from）
    /// </summary>
    public SideState sideState;

    public RectShape(Vector2 from, Vector2 to, float width, SideState sideState)
    {
        this.from = from;
        this.to = to;
        this.width = width;
        this.sideState = sideState;
    }

    /// <summary>
    /// from指向to的向量（与路径方向相反）
    /// </summary>
    public Vector2 self => to - from;

    /// <summary>
    /// self的左法线（单位向量）
    /// </summary>
    private Vector2 Normal => new Vector2(-self.y, self.x).normalized;

    /// <summary>
    /// to一端的左侧角点
    /// </summary>
    public Vector2 lt => to + Normal * (width / 2);

    /// <summary>
    /// to一端的右侧角点
    /// </summary>
    public Vector2 rt => to - Normal * (width / 2);

    private Vector2 lb => from + Normal * (width / 2);

    private Vector2 rb => from - Normal * (width / 2);

    public override float Length => self.magnitude;

    public override Vector2 GetPosition(float t)
    {
        // t 0 is at to and t 1 is at from, matching travel from to toward from.
        return to - self * t;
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
        Vector2 normal = Normal;
        Vector2 direction = self.normalized;
        // The left side uses the left normal as its outward direction and the right side uses the
        // opposite.
        CheckEdge(start, end, lb, lt, normal, points);
        CheckEdge(start, end, rb, rt, -normal, points);
        if (sideState == SideState.To || sideState == SideState.Both)
        {
            // The outward normal of the to end points along self, beyond to.
            CheckEdge(start, end, rt, lt, direction, points);
        }
        if (sideState == SideState.From || sideState == SideState.Both)
        {
            CheckEdge(start, end, rb, lb, -direction, points);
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
    /// 以point为圆心、radius为半径的圆是否与本段相交
    /// </summary>
    public override bool CheckIncludeNoEnable(Vector2 point, float radius)
    {
        float length = Length;
        if (length < float.Epsilon)
        {
            // A zero-length segment is treated as a circle of radius width/2 around to.
            return Vector2.Distance(point, to) <= width / 2 + radius;
        }
        Vector2 offset = point - from;
        // Position along the axis, from 0 at from to length at to.
        float along = Vector2.Dot(offset, self) / length;
        float across = Mathf.Abs(Vector2.Dot(offset, Normal));
        // Distances beyond the rectangle along and across: with length 10 and width 4, a point at
        // along 12 and across 5 is 2 and 3 out, giving 13, which is compared with radius squared.
        float alongOut = Mathf.Max(0, Mathf.Max(-along, along - length));
        float acrossOut = Mathf.Max(0, across - width / 2);
        return alongOut * alongOut + acrossOut * acrossOut <= radius * radius;
    }

    /// <summary>
    /// 线段start→end与边a-b的交点；outward为边的外法线，沿外法线反方向穿过为进入
    /// </summary>
    public static void CheckEdge(Vector2 start, Vector2 end, Vector2 a, Vector2 b, Vector2 outward, List<KeyValuePair<bool, Vector2>> points)
    {
        Vector2 move = end - start;
        Vector2 edge = b - a;
        float denominator = Cross(move, edge);
        // Parallel lines, or a zero-length move or edge, give no single crossing.
        if (Mathf.Abs(denominator) < float.Epsilon)
        {
            return;
        }
        float t = Cross(a - start, edge) / denominator;
        float u = Cross(a - start, move) / denominator;
        // t is strict, so a move that starts or ends exactly on the edge adds no point; u is
        // inclusive, so the edge's endpoints count.
        if (t > 0 && t < 1 && u >= 0 && u <= 1)
        {
            // The key is true for entry, when the move goes against the outward normal.
            points.Add(new KeyValuePair<bool, Vector2>(Vector2.Dot(move, outward) < 0, start + move * t));
        }
    }

    private static float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }
}
