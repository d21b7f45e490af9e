// Stand-in for UnityEngine.EventSystems: the EventSystem finds the UI under the mouse (from the RectTransforms'
// positions and sizes) and sends it the pointer events the host's mouse makes, as Unity's input module does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>Base of the UI's behaviours: Unity's messages as protected virtual methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public InputButton button { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public GameObject pointerEnter { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }

        public int index { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter((PointerEventData)e);

        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit((PointerEventData)e);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown((PointerEventData)e);

        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp((PointerEventData)e);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick((PointerEventData)e);

        /// <summary>Sends the event to the active handlers on that object; true if there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            T[] handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Length > 0;
        }

        /// <summary>Sends the event to the nearest object, from target up through its parents, that handles it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;
        private GameObject _hovered;
        private Vector3 _lastMouse;

        /// <summary>The scene's EventSystem; the scene is not shipped, so one is made on first use.</summary>
        public static EventSystem current
        {
            get
            {
                if (!_current)
                {
                    _current = FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return _current;
            }
            set => _current = value;
        }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stored; nothing here sends navigation events.
        /// </summary>
        public bool sendNavigationEvents { get; set; } = true;

        public void SetSelectedGameObject(GameObject selected)
        {
            // Only stores the object, without the deselect and select events Unity sends.
            currentSelectedGameObject = selected;
        }

        /// <summary>The active raycast targets under the position, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<GameObject>();
            foreach (GameObject root in GameObject.roots.ToArray())
            {
                foreach (Behaviour b in root.GetComponentsInChildren<Behaviour>())
                {
                    if (IsTarget(b) && b.transform is RectTransform rt && Contains(rt, eventData.position))
                    {
                        hits.Add(b.gameObject);
                    }
                }
            }
            // Topmost here means last in hierarchy order across the roots. No canvas sort order,
            // raycaster or blocking is considered, as Unity's raycasters would.
            hits.Reverse();
            for (int i = 0; i < hits.Count; i++)
            {
                raycastResults.Add(new RaycastResult { gameObject = hits[i], index = i });
            }
        }

        /// <summary>
        /// A Graphic that takes raycasts; or a control of a placeholder prefab without one: its image (Unity's default
        /// controls have one) is prefab content the stand-in does not grow.
        /// </summary>
        private static bool IsTarget(Behaviour b)
        {
            if (!b.isActiveAndEnabled)
            {
                return false;
            }
            return b is Graphic g ? g.raycastTarget : b is Selectable && b.gameObject.grows && b.GetComponents<Graphic>().Length == 0;
        }

        private static bool Contains(RectTransform rt, Vector2 screenPoint)
        {
            Vector3 p = rt.position;
            Vector3 s = rt.lossyScale;
            Rect r = rt.rect;
            // The rect is scaled and moved but kept axis-aligned, so rotation is ignored. The
            // world position is taken to be the screen point.
            var rect = new Rect(p.x + r.x * s.x, p.y + r.y * s.y, r.width * s.x, r.height * s.y);
            return rect.Contains(screenPoint);
        }

        protected virtual void Update()
        {
            Vector3 mouse = Input.mousePosition;
            bool down = Input.GetMouseButtonDown(0);
            // Hover is rechecked only when the mouse moves or the button goes down, so UI that
            // moves under a still mouse gets no enter or exit. Unity raycasts every frame.
            if (mouse == _lastMouse && !down)
            {
                return;
            }
            _lastMouse = mouse;
            var data = new PointerEventData(this) { position = mouse };
            var hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            GameObject top = hits.Count > 0 ? hits[0].gameObject : null;
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : default;
            if (top != _hovered)
            {
                if (_hovered)
                {
                    ExecuteEvents.ExecuteHierarchy(_hovered, data, ExecuteEvents.pointerExitHandler);
                }
                if (top)
                {
                    ExecuteEvents.ExecuteHierarchy(top, data, ExecuteEvents.pointerEnterHandler);
                }
                _hovered = top;
            }
            if (down && top)
            {
                data.pointerEnter = top;
                // Down, up and click all go out in the same frame the left button goes down. Unity
                // sends up and click on release, sends click only if the release lands on the
                // pressed object, and also sends drag events, which are never sent here.
                SetSelectedGameObject(ExecuteEvents.ExecuteHierarchy(top, data, ExecuteEvents.pointerDownHandler));
                ExecuteEvents.ExecuteHierarchy(top, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.ExecuteHierarchy(top, data, ExecuteEvents.pointerClickHandler);
            }
        }
    }

    /// <summary>Unity's EventTrigger component; the game imports its nested names and uses none of them.</summary>
    public class EventTrigger : MonoBehaviour
    {
    }
}
