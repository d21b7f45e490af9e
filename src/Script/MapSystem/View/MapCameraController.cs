/*
 * Controls the map camera. Mouse-wheel zoom changes orthographicSize within minViewSize to
 * maxViewSize. InMapPosition clamps the camera's x and y to the shown map's bounds. The screen
 * conversions set z to 0. SetMapId changes the map the clamp uses and applies it again to the
 * current position.
 */
using UnityEngine;

/// <summary>
///     地图摄像机：定位到地图上的某点、滚轮缩放，以及地图坐标与屏幕坐标的换算
/// </summary>
public class MapCameraController : MonoBehaviour
{
	[Header("滚轮缩放速度")]
	public float zoomSpeed = 200f;

	[Header("最小视野（半高）")]
	public float minViewSize = 100f;

	[Header("最大视野（半高）")]
	public float maxViewSize = 2000f;

	/// <summary>
	///     禁止滚轮缩放（如鼠标在界面上时）
	/// </summary>
	[HideInInspector]
	public bool disableZoom;

	/// <summary>
	///     正在显示的地图，-1为当前地图
	/// </summary>
	private int _mapId = -1;

	private Camera _camera;

	private Camera MapCamera
	{
		get
		{
			// The Camera is fetched on first use and added if absent, so the conversions work even
			// before Update runs.
			if (_camera == null)
			{
				_camera = GetComponent<Camera>();
				if (_camera == null)
				{
					_camera = gameObject.AddComponent<Camera>();
				}
			}
			return _camera;
		}
	}

	/// <summary>
	///     摄像机的俯视角度（地图图标据此朝向摄像机）
	/// </summary>
	public float LookAngle
	{
		get { return transform.eulerAngles.x; }
	}

	/// <summary>
	///     摄像机对准的地图坐标，限制在地图范围内
	/// </summary>
	public Vector2 InMapPosition
	{
		get { return transform.position; }
		set
		{
			Vector2 pos = ClampInMap(value);
			transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		}
	}

	/// <summary>
	///     切换显示的地图（-1为当前地图），并把镜头限制在该地图内
	/// </summary>
	public void SetMapId(int mapId)
	{
		_mapId = mapId;
		// Assigning the same value runs the setter, which clamps the position again for the new
		// map.
		InMapPosition = InMapPosition;
	}

	/// <summary>
	///     地图坐标转为屏幕坐标
	/// </summary>
	public Vector3 ToScreenPoint(Vector3 mapPos)
	{
		return MapCamera.WorldToScreenPoint(new Vector3(mapPos.x, mapPos.y, 0));
	}

	/// <summary>
	///     屏幕坐标转为地图坐标
	/// </summary>
	public Vector3 ToWorldPoint(Vector3 screenPos)
	{
		Vector3 world = MapCamera.ScreenToWorldPoint(screenPos);
		return new Vector3(world.x, world.y, 0);
	}

	private void Update()
	{
		if (disableZoom)
		{
			return;
		}
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (Mathf.Abs(scroll) > float.Epsilon)
		{
			// Example: size 500, scroll 0.1 and zoomSpeed 200 give 480, so a positive scroll
			// narrows the view.
			MapCamera.orthographicSize = Mathf.Clamp(MapCamera.orthographicSize - scroll * zoomSpeed, minViewSize, maxViewSize);
		}
	}

	private Vector2 ClampInMap(Vector2 pos)
	{
		var mapSystem = GameMgr.Get<IMapSystem>();
		if (mapSystem == null)
		{
			return pos;
		}
		MapData map;
		if (_mapId == -1)
		{
			map = mapSystem.GetCurrentMap();
		}
		else if (!mapSystem.AllMapDatas().TryGetValue(_mapId, out map))
		{
			return pos;
		}
		// A missing map system, an unknown map id, a null map or a zero MapSize leave the position
		// unclamped.
		if (map == null || map.MapSize == Vector2.zero)
		{
			return pos;
		}
		// Bounds are centred on the origin: a 1000×600 map limits x to ±500 and y to ±300.
		return new Vector2(Mathf.Clamp(pos.x, -map.MapSize.x / 2, map.MapSize.x / 2),
			Mathf.Clamp(pos.y, -map.MapSize.y / 2, map.MapSize.y / 2));
	}
}
