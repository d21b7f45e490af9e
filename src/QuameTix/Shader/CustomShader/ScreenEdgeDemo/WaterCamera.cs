/*
 * Keeps this camera's orthographic size in the ratio to the main camera captured at Start. It also
 * shifts the camera sideways by an amount that shrinks as the screen gets wider.
 */
using UnityEngine;

public class WaterCamera : MonoBehaviour
{
    GameObject MainCamera;
    float ratio;
    // Use this for initialization
    void Start()
    {
        MainCamera = GameObject.Find("Main Camera");
        // A main size of 5 and this size of 2.5 give ratio 2, so a later main size of 6 sets this
        // camera to 3.
        ratio = MainCamera.GetComponent<Camera>().orthographicSize / GetComponent<Camera>().orthographicSize;
    }

    // Update is called once per frame
    void Update()
    {
        float size = MainCamera.GetComponent<Camera>().orthographicSize;
        // At 16:9 with size 5, x = (2 - 1.78) * 5 ≈ 1.1; at 2:1 it is 0.
        float x = (2 - (float)Screen.width / Screen.height) * size;
        float y = size;
        GetComponent<Camera>().orthographicSize = size / ratio;
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);
    }
}
