// Stand-in for UnityEngine.EventSystems: event data and drag handler interfaces. The host's
// `call` command delivers the events.
namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
        public Camera pressEventCamera;
        public PointerEventData() { }
        public PointerEventData(EventSystem system) { }
    }
    public class EventSystem : Behaviour
    {
        /// <summary>
        /// Unlike Unity, which returns its tracked active event system, this stub finds an object
        /// named EventSystem on each access.
        /// </summary>
        public static EventSystem current => GameObject.Find("EventSystem").GetComponent<EventSystem>();
    }
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
