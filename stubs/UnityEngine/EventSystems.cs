// Stand-in for UnityEngine.EventSystems: UIBehaviour, the EventSystem (its selection and its
// raycasts over the enabled raycasters), a camera's raycaster for 2D colliders, the event data, the
// handler interfaces, ExecuteEvents and EventTrigger (the calls a scene wires to pointer events).
// No input module runs: pointer events come from the host through UnityEngine.StandIn.UIPointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components. The player calls OnRectTransformDimensionsChange when the
    /// size of the object's RectTransform has changed since the previous frame.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        [NonSerialized] internal Vector2? lastRectSize;

        static UIBehaviour() => UIRuntime.Hook();

        protected virtual void Awake() { }

        protected virtual void OnEnable() => UIRuntime.DriveCanvasOf(transform);

        protected virtual void Start() { }

        protected virtual void OnDisable() { }

        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;

        protected virtual void OnRectTransformDimensionsChange() { }

        internal void SendDimensionsChange() => OnRectTransformDimensionsChange();
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        [SerializeField] int m_DragThreshold = 10;
        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] bool m_SelectionGuard;

        /// <summary>The enabled event system that was enabled last.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            // Assigning a system that is not in the list adds it at the front here. Unity logs an
            // error instead and leaves current as it was.
            set
            {
                if (value == null) return;
                systems.Remove(value);
                systems.Insert(0, value);
            }
        }

        public int pixelDragThreshold => m_DragThreshold;

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        protected override void OnEnable()
        {
            base.OnEnable();
            current = this;
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        internal static void Clear() => systems.Clear();

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected) return;
            m_SelectionGuard = true;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        /// <summary>Raycasts the pointer's screen position through every enabled raycaster; the
        /// results are ordered front-most first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => Raycast(eventData, raycastResults);

        internal static void Raycast(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            UIRuntime.DriveCanvases();
            foreach (var module in BaseRaycaster.all.ToList())
                if (module != null && module.IsActive()) module.Raycast(eventData, raycastResults);
            raycastResults.Sort(Compare);
        }

        /// <summary>
        /// Unity's comparer also orders by each raycaster's renderOrderPriority and by sorting
        /// layer before sortingOrder. This stub ignores both.
        /// </summary>
        static int Compare(RaycastResult lhs, RaycastResult rhs)
        {
            if (lhs.module != rhs.module && lhs.module != null && rhs.module != null)
            {
                var lhsCamera = lhs.module.eventCamera;
                var rhsCamera = rhs.module.eventCamera;
                if (lhsCamera != null && rhsCamera != null && lhsCamera.depth != rhsCamera.depth)
                    return rhsCamera.depth.CompareTo(lhsCamera.depth);
                if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                    return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
            }
            if (lhs.sortingOrder != rhs.sortingOrder) return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            if (lhs.depth != rhs.depth) return rhs.depth.CompareTo(lhs.depth);
            if (lhs.distance != rhs.distance) return lhs.distance.CompareTo(rhs.distance);
            return lhs.index.CompareTo(rhs.index);
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here. Unity's BaseEventData keeps it and offers
        /// selectedObject, currentInputModule, used and Use(), none of which exist in this stub.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;

        public GameObject gameObject
        {
            get => m_GameObject;
            set => m_GameObject = value;
        }

        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;
    }

    /// <summary>A raycaster is enabled while its component is: EventSystem.RaycastAll asks every one.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> all = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority => int.MinValue;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!all.Contains(this)) all.Add(this);
        }

        protected override void OnDisable()
        {
            all.Remove(this);
            base.OnDisable();
        }
    }

    /// <summary>A camera's raycaster for 2D colliders: those of its event mask's layers under the screen point, nearest
    /// the camera first.</summary>
    public class Physics2DRaycaster : BaseRaycaster
    {
        public override Camera eventCamera => GetComponent<Camera>();

        public LayerMask eventMask { get; set; } = -1;

        /// <summary>
        /// Unity's Physics2DRaycaster casts along the camera's ray. It masks by the camera's
        /// culling mask as well as eventMask and copies sortingLayer and sortingOrder from a
        /// renderer on the hit object. This stub makes a zero-length 2D cast at the world point of
        /// the screen position, keeps at most 64 hits, orders them by z and leaves sortingOrder at
        /// 0.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var camera = eventCamera;
            if (camera == null) return;
            var hits = new RaycastHit2D[64];
            var count = Physics2D.RaycastNonAlloc(camera.ScreenToWorldPoint(eventData.position), Vector2.zero, hits, float.PositiveInfinity, eventMask);
            foreach (var hit in hits.Take(count).OrderBy(h => h.transform.position.z))
                resultAppendList.Add(new RaycastResult { gameObject = hit.collider.gameObject, module = this, distance = hit.transform.position.z - camera.transform.position.z, screenPosition = eventData.position, index = resultAppendList.Count });
        }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    /// <summary>
    /// Only the five pointer types exist and are dispatched here. Unity's EventTriggerType and
    /// EventTrigger also cover drag, drop, scroll, select, deselect, move, submit, cancel and the
    /// rest, with these five at the same numbers.
    /// </summary>
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    /// <summary>Runs the calls that the scene wires to each pointer event reaching its object.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Run(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.Where(e => e.eventID == id).ToList()) entry.callback.Invoke(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData) => Run(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Run(EventTriggerType.PointerExit, eventData);
        public void OnPointerDown(PointerEventData eventData) => Run(EventTriggerType.PointerDown, eventData);
        public void OnPointerUp(PointerEventData eventData) => Run(EventTriggerType.PointerUp, eventData);
        public void OnPointerClick(PointerEventData eventData) => Run(EventTriggerType.PointerClick, eventData);
    }

    /// <summary>Calls a handler interface on the enabled components of an object.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (!(data is T result)) throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");
            return result;
        }

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, d) => h.OnSelect(d);
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, d) => h.OnDeselect(d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);

        static List<T> Handlers<T>(GameObject target)
        {
            var found = new List<T>();
            if (target == null || !target.activeInHierarchy) return found;
            foreach (var c in target.components.ToList())
                if (c is T handler && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)) found.Add(handler);
            return found;
        }

        /// <summary>Calls the functor on every enabled component of the target that implements T;
        /// true when there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = Handlers<T>(target);
            foreach (var handler in handlers)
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
            return handlers.Count > 0;
        }

        /// <summary>Executes on the first object up the parent chain that handles T, and returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Count > 0;

        /// <summary>The first object up the parent chain (from root itself) that handles T.</summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }
}

namespace UnityEngine.StandIn
{
    using UnityEngine.EventSystems;

    /// <summary>The host's pointer: a press, moves and a release over objects, sending the events
    /// that Unity's standalone input module would send (enter and exit along the parent chain,
    /// down, initialize-potential-drag, begin-drag, drag, up, click, drop, end-drag, selection).</summary>
    public sealed class UIPointer
    {
        public PointerEventData Data { get; private set; }

        /// <summary>The screen point of an object: the centre of a UI rectangle, else the main
        /// camera's view of its position.</summary>
        public static Vector2 ScreenPoint(GameObject go) => UIRuntime.ScreenPoint(go);

        /// <summary>The pointer goes down on the target at its screen point.</summary>
        public bool Down(GameObject target)
        {
            var position = ScreenPoint(target);
            // Each press makes fresh event data with clickCount 1. Unity's input module keeps the
            // data between presses and counts a new press on the same object within 0.3 seconds as
            // a further click.
            Data = new PointerEventData(EventSystem.current)
            {
                position = position,
                pressPosition = position,
                button = PointerEventData.InputButton.Left,
                eligibleForClick = true,
                clickCount = 1,
                clickTime = Time.unscaledTime,
            };
            var hit = new RaycastResult { gameObject = target, screenPosition = position, module = target == null ? null : target.GetComponentInParent<BaseRaycaster>() };
            Data.pointerCurrentRaycast = hit;
            Data.pointerPressRaycast = hit;
            var handled = HoverTo(target);
            var system = EventSystem.current;
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, Data);
            var pressed = ExecuteEvents.ExecuteHierarchy(target, Data, ExecuteEvents.pointerDownHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            Data.pointerPress = pressed != null ? pressed : clickHandler;
            Data.rawPointerPress = target;
            Data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (Data.pointerDrag != null) ExecuteEvents.Execute(Data.pointerDrag, Data, ExecuteEvents.initializePotentialDrag);
            return handled || Data.pointerPress != null || Data.pointerDrag != null;
        }

        /// <summary>The pointer moves to a screen point; the object under it is raycast.</summary>
        public void Move(Vector2 position)
        {
            var results = new List<RaycastResult>();
            EventSystem.Raycast(new PointerEventData(EventSystem.current) { position = position }, results);
            Move(position, results.Count > 0 ? results[0] : new RaycastResult { screenPosition = position });
        }

        /// <summary>The pointer moves to a screen point over the given object.</summary>
        public void Move(Vector2 position, GameObject over) => Move(position, new RaycastResult { gameObject = over, screenPosition = position });

        void Move(Vector2 position, RaycastResult hit)
        {
            if (Data == null) return;
            Data.delta = position - Data.position;
            Data.position = position;
            Data.pointerCurrentRaycast = hit;
            HoverTo(hit.gameObject);
            if (Data.pointerDrag == null) return;
            if (!Data.dragging)
            {
                var threshold = EventSystem.current == null ? 10 : EventSystem.current.pixelDragThreshold;
                if (Data.useDragThreshold && (position - Data.pressPosition).sqrMagnitude < threshold * threshold) return;
                ExecuteEvents.Execute(Data.pointerDrag, Data, ExecuteEvents.beginDragHandler);
                Data.dragging = true;
            }
            if (Data.pointerPress != Data.pointerDrag)
            {
                ExecuteEvents.Execute(Data.pointerPress, Data, ExecuteEvents.pointerUpHandler);
                Data.eligibleForClick = false;
                Data.pointerPress = null;
                Data.rawPointerPress = null;
            }
            ExecuteEvents.Execute(Data.pointerDrag, Data, ExecuteEvents.dragHandler);
        }

        /// <summary>The pointer is released over the object it was last moved over, then leaves.</summary>
        public bool Up()
        {
            if (Data == null) return false;
            var over = Data.pointerCurrentRaycast.gameObject;
            var handled = ExecuteEvents.Execute(Data.pointerPress, Data, ExecuteEvents.pointerUpHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (Data.pointerPress != null && Data.pointerPress == clickHandler && Data.eligibleForClick)
                handled |= ExecuteEvents.Execute(Data.pointerPress, Data, ExecuteEvents.pointerClickHandler);
            if (Data.pointerDrag != null && Data.dragging)
                handled |= ExecuteEvents.ExecuteHierarchy(over, Data, ExecuteEvents.dropHandler) != null;
            Data.eligibleForClick = false;
            Data.pointerPress = null;
            Data.rawPointerPress = null;
            if (Data.pointerDrag != null && Data.dragging)
                handled |= ExecuteEvents.Execute(Data.pointerDrag, Data, ExecuteEvents.endDragHandler);
            Data.dragging = false;
            Data.pointerDrag = null;
            // On release the pointer leaves every object it hovered, as a touch release does in
            // Unity's standalone input module. A mouse there stays over the object and gets no
            // exit.
            handled |= HoverTo(null);
            return handled;
        }

        bool HoverTo(GameObject target)
        {
            var old = Data.pointerEnter;
            if (old == target) return false;
            Transform common = null;
            for (var t = old == null ? null : old.transform; t != null && common == null; t = t.parent)
                if (target != null && target.transform.IsChildOf(t)) common = t;
            var handled = false;
            for (var t = old == null ? null : old.transform; t != null && t != common; t = t.parent)
            {
                handled |= ExecuteEvents.Execute(t.gameObject, Data, ExecuteEvents.pointerExitHandler);
                Data.hovered.Remove(t.gameObject);
            }
            Data.pointerEnter = target;
            for (var t = target == null ? null : target.transform; t != null && t != common; t = t.parent)
            {
                handled |= ExecuteEvents.Execute(t.gameObject, Data, ExecuteEvents.pointerEnterHandler);
                Data.hovered.Add(t.gameObject);
            }
            return handled;
        }
    }
}
