/*
 * A component that stores a T value and exposes it untyped through ITypeMono, with TargetType
 * reporting T.
 */
using UnityEngine;

public class TypeMono<T> : MonoBehaviour, ITypeMono where T : new()
{
    public System.Type TargetType => typeof(T);
    [SerializeField]
    public T Data = new T();

    readonly Rect DefualtRect = new Rect(0f, 0f, 1f, 1f);

    public object GetData()
    {
        return Data;
    }

    public void SetData(object obj)
    {
        // Throws if obj is not a T.
        Data = (T)obj;
    }

    protected bool SceneViewContains(Vector3 pos, Vector3 size)
    {
        return false;
    }
}
