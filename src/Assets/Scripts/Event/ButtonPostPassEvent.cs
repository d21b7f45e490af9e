/*
 * Forwards a pointer press, release and click on this object to every other UI object that the
 * raycast finds under the pointer, except those named "Canvas". A click also sends
 * CourseUI.CloseUI on the CourseUI message channel, with this component as the sender.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using IxraTor.Core;
using IxraTor.Utilities;

public class ButtonPostPassEvent : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerDownHandler);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerUpHandler);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerClickHandler);
        // The message goes out after forwarding, so the objects underneath have already handled
        // the click.
        Singleton<MessageManager>.Instance.Get<CourseUI>().DispatchMessage(CourseUI.CloseUI, this);
    }

    /// <summary>
    ///将该UI发生的事件向它下一层的UI传递
    /// </summary>
    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function) where T : IEventSystemHandler
    {
        List<RaycastResult> results = new List<RaycastResult>();
        //获取所有射线击中的UI
        EventSystem.current.RaycastAll(data, results);
        //获取当前
        GameObject current = data.pointerCurrentRaycast.gameObject;
        for (int i = 0; i < results.Count; i++)
        {
            // Skipping the object that received the event stops it from handling the same event
            // twice.
            if (current != results[i].gameObject)
            {
                //向下一层的UI传递事件
                //写了判断Name不为"Canvas",他没有点击事件，如果传递了事件，会报错。
                if (results[i].gameObject.name != "Canvas")
                {
                    ExecuteEvents.Execute(results[i].gameObject, data, function);
                    Debug.Log("[ButtonPostPassEvent]" + results[i].gameObject.name);
                }
            }
        }
    }
}
