/*
 * Editor-side holder for one MapTrigger; because of ExecuteInEditMode it also runs in edit mode.
 * Start restores the trigger from EditorJson or builds a default one. AddMono then attaches one
 * parameter-editing component for the collide and one for the controller, each found by matching
 * EditorName among ITypeMono implementations, replacing any previous one.
 */
using System;
using UnityEngine;
using TMPro;
using IxraTor.Core;
using IxraTor.Defines;

[ExecuteInEditMode]
public class TriggerGizmos : MonoBehaviour
{
    [SerializeField]
    public MapTrigger Trigger;
    [SerializeField, HideInInspector]
    public string EditorJson = null;
    void Start()
    {
        // A trigger whose controller is exactly the base MapTriggerController type is rebuilt as
        // well, just like a missing one.
        if (Trigger == null || Trigger.TriggerController.GetType() == typeof(MapTriggerController))
        {
            if (string.IsNullOrEmpty(EditorJson))
            {
                Trigger = new MapTrigger();
                Trigger.Collide = new CircleCollide();
                Trigger.TriggerController = new TriggerPlayerEvent();
            }
            else
            {
                Trigger = JsonUtil.Deserialize<MapTrigger>(EditorJson);
            }
        }
        AddMono();

    }


    public void SetTrigger(MapTrigger trigger)
    {
        Trigger = trigger;

        gameObject.name = trigger.Name;
        AddMono();

    }
    // Update is called once per frame
    void Update()
    {
    }

    private void AddMono()
    {
        // The old and new types are the same here, so each call removes the existing editor
        // component for that type and adds a fresh one.
        DisplaceMono(Trigger.Collide.GetType(), Trigger.Collide.GetType(), ref Trigger.Collide);
        DisplaceMono(Trigger.TriggerController.GetType(), Trigger.TriggerController.GetType(), ref Trigger.TriggerController);

    }

    /// <summary>
    /// 检查按下的触发器碰撞组件是否与当前的碰撞碰撞组件类型匹配，如果不匹配则替换，并返回正确的编辑界面
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public void DisplaceMono<T>(Type lastMonoType, Type targetMonoType, ref T targetFeild)
    {

        var target = GetNeedTypeMono(targetMonoType);
        var last = GetNeedTypeMono(lastMonoType);
        if (last != null)
        {
            var ld = gameObject.GetComponent(last);
            if (ld != null)
            {
                DestroyImmediate(ld);
            }

        }
        if (target == null)
        {
            Debug.LogError("[TriggerGizmosEditor] 没有找到" + EditorNameAttribute.TryGetName(targetMonoType) + "对应继承了TypeMono<T>的参数编辑脚本，无法编辑其参数，请检查是否存在该脚本，并且标记过EditorName");
            return;
        }

        //show
        if (targetFeild != null && targetMonoType == targetFeild.GetType())
        {
            ((ITypeMono)gameObject.AddComponent(target)).SetData(targetFeild);

        }
        else
        {
            // If the field already holds an object of the target type, the branch above passes it
            // to the new component through SetData. Otherwise the field is replaced with the
            // component's GetData result, cast to T.
            targetFeild = (T)((ITypeMono)gameObject.AddComponent(target)).GetData();
        }

    }
    /// <summary>
    /// /找到目标类型所能对应的编辑器脚本类型
    /// </summary>
    /// <param name="targetMonoType"></param>
    /// <returns></returns>
    public Type GetNeedTypeMono(Type targetMonoType)
    {
        if (targetMonoType == null)
        {
            return null;
        }
        // The editor script is chosen by equal EditorName values, not by any type relation.
        var x = TypeUtilities.GetChildrenType(typeof(ITypeMono)).Find((t) => EditorNameAttribute.TryGetName(t) == EditorNameAttribute.TryGetName(targetMonoType));
        return x;
    }

}
