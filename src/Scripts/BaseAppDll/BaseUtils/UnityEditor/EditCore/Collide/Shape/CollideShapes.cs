/*
 * Supplies an abstract base for the pieces a path is cut into, plus static geometry helpers those
 * pieces can share. Each piece carries an enabled flag and a subMeshId, reports its length and the
 * point at a fraction along it, and answers two kinds of query. One finds where a segment crosses
 * it, appending (bool, point) pairs to a list the caller owns. The other says whether a point lies
 * inside it. The helpers test segment-segment crossings, segment-arc crossings and whether a point
 * lies in a circular sector.
 */
using System.Collections.Generic;
using UnityEngine;

#region Alias
#pragma warning disable
using Vector2 = UnityEngine.Vector2;
#pragma warning restore
#endregion
[System.Serializable]
public abstract class CollideShapes
{
    public bool enabled;
    public int subMeshId;
    public abstract float Length { get; }
    public abstract Vector2 GetPosition(float t);
    public abstract void CheckCollide(Vector2 start, Vector2 end, List<KeyValuePair<bool, Vector2>> points);
    public abstract void CheckCollideNoEnable(Vector2 start, Vector2 end, List<KeyValuePair<bool, Vector2>> points);
    public abstract bool CheckInclude(Vector2 point);
    public abstract bool CheckIncludeNoEnable(Vector2 point);
    public abstract bool CheckIncludeNoEnable(Vector2 point, float radius);

    /// <summary>
    /// Returns true only when the two segments cross strictly. Each pair of cross products has the
    /// same sign exactly when the other segment's endpoints lie on opposite sides, so touching or
    /// collinear segments give false.
    /// </summary>
    public static bool CheckLine(Vector2 start, Vector2 end, Vector2 from, Vector2 to, out KeyValuePair<bool, Vector2> info)
    {

        Vector2 self = end - start;
        Vector2 other = to - from;
        if (Vector3.Dot(Vector3.Cross(from - start, self), Vector3.Cross(self, to - start)) > 0
            && Vector3.Dot(Vector3.Cross(start - from, other), Vector3.Cross(other, end - from)) > 0)
        {
            // The bool records which way other runs relative to self's perpendicular from
            // GetPerpendicularVector, so callers can tell one crossing direction from the other.
            var inOrOut1 = Vector2.Dot(to - from, self.GetPerpendicularVector()) > 0;
            // t solves start + self·t = from + other·u with 2D cross products. Example: start
            // (0,0), end (2,0), from (1,−1), to (1,1) gives t = 2/4 = 0.5 and the point (1,0).
            var t = ((from.x - start.x) * other.y - (from.y - start.y) * other.x) / (self.x * other.y - self.y * other.x);
            info = new KeyValuePair<bool, Vector2>(inOrOut1, start + self * t);
            return true;
        }

        info = default(KeyValuePair<bool, Vector2>);
        return false;
    }

    /// <summary>
    /// True when p lies ahead of from in the direction of to; points level with from give false.
    /// </summary>
    public static bool CheckLine(Vector2 p, Vector2 from, Vector2 to)
    {
        return Vector2.Dot(to - from, p - from) > 0;
    }

    /// <summary>
    /// Intersects segment start-end with the circle through from around center, then keeps only
    /// hits on the counter-clockwise arc from from to to.
    /// </summary>
    public static void CheckArc(Vector2 start, Vector2 end, Vector2 center, Vector2 from, Vector2 to, bool inOrOut, List<KeyValuePair<bool, Vector2>> points)
    {
        var radius = (from - center).magnitude;
        var direction = (end - start).normalized;
        var distance = (end - start).magnitude;
        // direction is normalized, so a is 1 up to rounding; the quadratic in distance s along the
        // segment is a·s² + b·s + |c|² − r² = 0.
        var a = direction.sqrMagnitude;
        var c = start - center;
        var b = Vector3.Dot(c, direction) * 2;
        var judge = b * b - ((c.sqrMagnitude - radius * radius) * a * 4);
        if (judge < 0)
        {
            return;
        }

        var sqrt = Mathf.Sqrt(judge);

        // v2 is the nearer root, where the segment enters the circle, and v1 the farther, where it
        // leaves; each counts only strictly inside (0, distance). Example: start (−2,0), end
        // (2,0), centre at the origin, radius 1 gives b = −4, judge = 4, v2 = 1 and v1 = 3, so the
        // hits are (−1,0) and (1,0).
        var v1 = (-b + sqrt) / a / 2;
        var v2 = (-b - sqrt) / a / 2;
        if (v2 > 0 && v2 < distance)
        {
            Vector2 crossPoint = start + direction * v2;
            // A positive signed angle means the counter-clockwise span is under 180°, so a hit
            // must lie after from and before to. Otherwise the span exceeds 180°, and lying past
            // either end is enough.
            if (Vector2.SignedAngle(from - center, to - center) > 0)
            {
                if (Vector2.SignedAngle(from - center, crossPoint - center) > 0
                    && Vector2.SignedAngle(crossPoint - center, to - center) > 0)
                {
                    points.Add(new KeyValuePair<bool, Vector2>(inOrOut, crossPoint));
                }
            }
            else
            {
                if (Vector2.SignedAngle(from - center, crossPoint - center) > 0
                    || Vector2.SignedAngle(crossPoint - center, to - center) > 0)
                {
                    points.Add(new KeyValuePair<bool, Vector2>(inOrOut, crossPoint));
                }
            }
        }
        if (v1 > 0 && v1 < distance)
        {
            Vector2 crossPoint = start + direction * v1;
            if (Vector2.SignedAngle(from - center, to - center) > 0)
            {
                if (Vector2.SignedAngle(from - center, crossPoint - center) > 0
                    && Vector2.SignedAngle(crossPoint - center, to - center) > 0)
                {
                    // The leaving hit gets the opposite flag to the entering one.
                    points.Add(new KeyValuePair<bool, Vector2>(!inOrOut, crossPoint));
                }
            }
            else
            {
                if (Vector2.SignedAngle(from - center, crossPoint - center) > 0
                    || Vector2.SignedAngle(crossPoint - center, to - center) > 0)
                {
                    points.Add(new KeyValuePair<bool, Vector2>(!inOrOut, crossPoint));

                }
            }
        }

    }
    /// <summary>
    /// Strictly inside the radius of from, and within the counter-clockwise wedge from from to to,
    /// with 0.1° of slack so points on the bounding rays count.
    /// </summary>
    public static bool CheckArc(Vector2 point, Vector2 center, Vector2 from, Vector2 to)
    {
        return Vector2.Distance(point, center) < (from - center).magnitude &&
            Vector2.SignedAngle(from - center, point - center) > -0.1f &&
            Vector2.SignedAngle(point - center, to - center) > -0.1f;
    }
}
