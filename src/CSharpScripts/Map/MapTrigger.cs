/*
 * A serialized map trigger, made of a type id, an automatically generated id, a name, the
 * controller that gives its behaviour and the collide shape of its area.
 */
using System.Xml.Serialization;
using UnityEngine;
using XLua;

[System.Serializable]
[LuaCallCSharp]
public class MapTrigger
{
    [SerializeField] public int TypeId;

    [HideInInspector] //自动生成的id
    [SerializeField]
    public int Id;

    [SerializeField] public string Name;
    [SerializeField] public MapTriggerController TriggerController;
    [SerializeField] public TriggerCollide Collide;
}
