/*
 * Circular trigger area. CheckCollide solves the line–circle quadratic to report where a movement
 * segment crosses the boundary. CheckInclude tests whether a point lies inside or on the circle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///     圆形触发区域：以Position为圆心、Radius为半径
/// </summary>
[Serializable]
[EditorName("圆形")]
public class CircleCollide : TriggerCollide
{
	[SerializeField]
	public float Radius;

	/// <summary>
	///     线段start→end与圆周的交点：进入圆为true，离开圆为false
	/// </summary>
	public override void CheckCollide(Vector2 start, Vector2 end, List<KeyValuePair<bool, Vector2>> points)
	{
		Vector2 direction = end - start;
		Vector2 offset = start - Position;
		float a = Vector2.Dot(direction, direction);
		if (a < float.Epsilon)
		{
			return;
		}

		float b = 2 * Vector2.Dot(offset, direction);
		float c = Vector2.Dot(offset, offset) - Radius * Radius;
		float judge = b * b - 4 * a * c;
		if (judge <= 0)
		{
			return;
		}

		float sqrt = Mathf.Sqrt(judge);
		float enter = (-b - sqrt) / (2 * a);
		float exit = (-b + sqrt) / (2 * a);
		// Example: start (-2,0), end (2,0), centre at the origin and radius 1 give enter 0.25 at
		// (-1,0) and exit 0.75 at (1,0). Roots of exactly 0 or 1 are excluded.
		if (enter > 0 && enter < 1)
		{
			points.Add(new KeyValuePair<bool, Vector2>(true, start + direction * enter));
		}

		if (exit > 0 && exit < 1)
		{
			points.Add(new KeyValuePair<bool, Vector2>(false, start + direction * exit));
		}
	}

	public override bool CheckInclude(Vector2 point)
	{
		return (point - Position).sqrMagnitude <= Radius * Radius;
	}
}
