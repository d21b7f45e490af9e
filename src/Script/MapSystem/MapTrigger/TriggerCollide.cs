/*
 * Base trigger shape at a position; by default it reports no collision points and contains no
 * point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TriggerCollide
{
	[SerializeField]
	public Vector2 Position;

	public virtual void CheckCollide(Vector2 start, Vector2 end, List<KeyValuePair<bool, Vector2>> points)
	{
	}

	public virtual bool CheckInclude(Vector2 point)
	{
		return false;
	}
}
