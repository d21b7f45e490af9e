/*
 * Keeps a map icon at a fixed world size while its parent scales with the map zoom, and tilts it
 * to the camera's look angle. It also sizes a particle effect to its parent and gives each
 * instance its own random seed.
 */
using UnityEngine;

/// <summary>
/// 图标及特效大小随地图缩放自适应
/// </summary>
public class MapIconResize : MonoBehaviour
{
    MapCameraController _mapCameraController;
    Vector3 _initSize;
    Vector3 _initLocalSize;
    SpriteRenderer _sprite;

    public float RadiusMinus = 0;
    /// <summary>
    /// 修正半径算法
    /// </summary>
    public float RadiusFix = 0.15f;

    void Awake()
    {
        _mapCameraController = GameObject.Find("Main Camera").transform.GetComponentInChildren<MapCameraController>(true);

        //图标初始大小
        _initSize = transform.lossyScale;
        _initLocalSize = transform.localScale;
    }

    void Start()
    {
        //特效限制范围
        if (GetComponent<ParticleSystem>())
        {
            var mainModule = GetComponent<ParticleSystem>().shape;
            mainModule.radius = transform.parent.localScale.x - RadiusMinus;
            // The burst count grows with the radius squared; for example, a radius of 10 with
            // RadiusFix 0.15 gives 10·10·0.15/100 = 0.15.
            GetComponent<ParticleSystem>().emission.SetBursts(new[] { new ParticleSystem.Burst(0, mainModule.radius * mainModule.radius * RadiusFix / 100) });
            // The seed is set between Stop and Play, so each instance's particles differ from the
            // others.
            GetComponent<ParticleSystem>().Stop(); GetComponent<ParticleSystem>().randomSeed = (uint)GetInstanceID(); GetComponent<ParticleSystem>().Play();
        }

        _sprite = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (_sprite)
        {
            //显示大小随地图缩放
            transform.localScale = _initLocalSize * _initSize.x / transform.parent.lossyScale.x * 20f;
            transform.eulerAngles = new Vector3(_mapCameraController.LookAngle, transform.eulerAngles.y, transform.eulerAngles.z);
        }
    }
}
