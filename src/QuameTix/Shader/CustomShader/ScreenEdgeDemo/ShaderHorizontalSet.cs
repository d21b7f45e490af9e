/*
 * Each frame, projects a point onto the screen using this object's x and z but its first child's
 * height. It scales that screen height to -1..1 and sends it to the renderer's _Horizontal
 * property.
 */
using UnityEngine;

public class ShaderHorizontalSet : MonoBehaviour
{
    private Transform _point;

    private float _horizontalOffset;

    // Use this for initialization
    void Start()
    {
        _point = transform.GetChild(0);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        Vector3 vector = Camera.main.WorldToScreenPoint(new Vector3(transform.position.x, _point.position.y, transform.position.z));
        // Maps 0..Screen.height to -1..1: a point at three quarters height gives (0.75 - 0.5) * 2
        // = 0.5.
        vector.y = ((vector.y / Screen.height) - 0.5f) * 2;
        GetComponent<Renderer>().material.SetFloat("_Horizontal", vector.y);
    }

    private void OnDrawGizmosSelected()
    {
        // Fetched again here because Start does not run in edit mode.
        _point = transform.GetChild(0);
        Gizmos.DrawLine(_point.position, _point.position + Vector3.right * 30);
    }
}
