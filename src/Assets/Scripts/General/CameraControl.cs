/*
 * Drives an orthographic map camera. Start finds the camera and the map background, then sets the
 * starting zoom from a table value. Each frame it pans on a middle-mouse drag, steps the zoom with
 * the scroll wheel while the map UI is open, recomputes the bounds and clamps the camera inside
 * them. CameraView is shared state: zooming writes it and GetBound reads it, so the bounds follow
 * the latest zoom.
 */
using App.Common;
using FrameWork;
using IxraTor.Core;
using IxraTor.Logic;
using IxraTor.Utilities;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CameraControl : UIBase
{

    private GameObject mapcamera;//相机
    private GameObject Mapcanva;//背景
    private float moveSpeed = 8f;//拖动速度等级
    /// <summary>
    /// Zoom step, one twentieth of the range from minsize to maxsize.
    /// </summary>
    private int Zoomunit;//对应缩放等级

    /// <summary>
    /// Clamp limits in the order up, down, left, right, truncated to int.
    /// </summary>
    private int[] bound;//边界数组
    /// <summary>
    /// True while the middle button is held; zooming is blocked during a drag.
    /// </summary>
    bool IsMoving;
    private float CameraView;
    int minsize;
    int maxsize;

    // Start is called before the first frame update
    void Start()
    {

        mapcamera = GameObject.Find("Map Camera");//获得相机对象
        Mapcanva = GameObject.Find("Map Layer");//获得背景对象
        InitView();

    }

    // Update is called once per frame
    public void Update()
    {
        CameraMove();
        CameraScale();
        GetBound();
        LimitBound();

    }

    /// <summary>
    /// 初始化镜头
    /// </summary>
    void InitView()
    {
        // The table value has the form "min_max"; for example "10_50" gives minsize 10 and maxsize
        // 50.
        minsize = int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString(nameof(Base), "CameraView", "Value").Split('_')[0]);
        maxsize = int.Parse(MonoSingleton<Data>.Instance.TableAgent.GetString(nameof(Base), "CameraView", "Value").Split('_')[1]);
        // Integer division: with 10 and 50 the step is 2 and the starting view is 10 + 8 * 2 = 26.
        // A range under 20 gives a step of 0, so scrolling never changes the zoom.
        Zoomunit = (maxsize - minsize) / 20;
        CameraView = minsize + 8 * Zoomunit;
        mapcamera.GetComponent<Camera>().orthographicSize = CameraView;
    }

    /// <summary>
    /// 镜头移动
    /// </summary>
    void CameraMove()
    {
        if (Input.GetKey(KeyCode.Mouse2))
        {

            IsMoving = true;
            // Keyboard axes only count while the middle button is held.
            float horizontalMove = Input.GetAxis("Mouse X") - Input.GetAxis("Horizontal");
            float verticalMove = Input.GetAxis("Mouse Y") - Input.GetAxis("Vertical");
            var Currentsize = mapcamera.GetComponent<Camera>().orthographicSize;
            // The pan is scaled by the current orthographic size, so a drag covers a similar share
            // of the screen at any zoom.
            mapcamera.transform.Translate(new Vector2(-horizontalMove * moveSpeed * 0.01f * Currentsize, -verticalMove * moveSpeed * 0.01f * Currentsize));
            GetBound();
            LimitBound();
        }

        if (Input.GetKeyUp(KeyCode.Mouse2))
        {

            IsMoving = false;
        }
    }


    /// <summary>
    /// 镜头缩放
    /// </summary>
    void CameraScale()
    {
        if (NewMapUI.IsOpened())
        {
            float scroll = Input.GetAxis("Mouse ScrollWheel");
            CameraView = mapcamera.GetComponent<Camera>().orthographicSize;

            if (IsMoving == false)
            {
                if (scroll < 0)
                {
                    // Scrolling down zooms out one step. A step that would pass maxsize is skipped
                    // rather than clamped.
                    if (CameraView + Zoomunit <= maxsize)
                    {
                        CameraView = CameraView + Zoomunit;
                        mapcamera.GetComponent<Camera>().orthographicSize = CameraView;
                    }
                    else
                    {
                        Debug.Log("不能再缩小了");
                    }

                }
                if (scroll > 0)
                {
                    // Scrolling up zooms in, with the same skip at minsize.
                    if (CameraView - Zoomunit >= minsize)
                    {
                        CameraView = CameraView - Zoomunit;
                        mapcamera.GetComponent<Camera>().orthographicSize = CameraView;
                    }


                }
            }
        }


    }


    /// <summary>
    /// 获取边界
    /// </summary>
    void GetBound()
    {
        float BgHeight = Mapcanva.GetComponent<RectTransform>().sizeDelta.y;
        float BgWidth = Mapcanva.GetComponent<RectTransform>().sizeDelta.x;
        // The vertical margin is the background height minus the view size. The horizontal margin
        // is that value scaled by the background's width/height ratio. For example, height 100,
        // width 200 and view 30 give bounds of 70, -70, -140 and 140.
        float boundup = BgHeight - CameraView;
        float boundDown = -(BgHeight - CameraView);
        float boundLeft = -(BgHeight - CameraView) * BgWidth / BgHeight;
        float boundRight = (BgHeight - CameraView) * BgWidth / BgHeight;
        bound = new int[] { (int)boundup, (int)boundDown, (int)boundLeft, (int)boundRight };
    }

    /// <summary>
    /// 边界限制
    /// </summary>
    void LimitBound()
    {
        // Each axis is clamped separately and z is kept.
        if (mapcamera.transform.position.y > bound[0])
        {
            mapcamera.transform.position = new Vector3(mapcamera.transform.position.x, bound[0], mapcamera.transform.position.z);
        }
        if (mapcamera.transform.position.y < bound[1])
        {
            mapcamera.transform.position = new Vector3(mapcamera.transform.position.x, bound[1], mapcamera.transform.position.z);
        }
        if (mapcamera.transform.position.x < bound[2])
        {
            mapcamera.transform.position = new Vector3(bound[2], mapcamera.transform.position.y, mapcamera.transform.position.z);
        }
        if (mapcamera.transform.position.x > bound[3])
        {
            mapcamera.transform.position = new Vector3(bound[3], mapcamera.transform.position.y, mapcamera.transform.position.z);
        }


    }

}
