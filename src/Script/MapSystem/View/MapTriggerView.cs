/*
 * Base view for a trigger: it keeps the Transform set through SetTransfrom, has a default prefab
 * path, and returns that object to the object pool when disabled.
 */
using UnityEngine;

public class MapTriggerView
{
	public Transform transform;

	public virtual string ResourcePath { get; set; } = "Prefabs/MapSystem/InfectedArea";

	public virtual void Init(MapSystem.MapCentext context, MapTrigger mapTrigger, MapTriggerController actionBase)
	{
	}

	public virtual void SetTransfrom(Transform t)
	{
		transform = t;
	}

	public virtual void OnEnable()
	{
	}

	public virtual void Update()
	{
	}

	public virtual string GetShowInfo()
	{
		return string.Empty;
	}

	protected virtual void OnDisable()
	{
		if (transform != null)
		{
			ObjectPool.Recycle(transform.gameObject);
		}
	}
}
