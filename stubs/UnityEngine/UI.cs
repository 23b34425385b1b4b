// Stand-in for the Unity engine's UI: images, canvas, buttons and their events, the scroll view,
// the event system and the drag handlers, written from how the game's scripts use them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture => sprite?.texture;
    }

    public class Canvas : Behaviour { }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    /// <summary>
    /// The content scrolls over a range of content.offsetMax.x to the left of its start. A drag moves
    /// it and leaves it the drag's velocity; after the drag, inertia moves it by its velocity every
    /// frame and slows it by decelerationRate per second, within the content's ends.
    /// </summary>
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        bool dragging;
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public Vector2 velocity { get; set; }
        public float decelerationRate { get; set; } = 0.135f;

        float range => Mathf.Abs(content.offsetMax.x);

        public float horizontalNormalizedPosition
        {
            get => range > 0 ? -content.anchoredPosition.x / range : 0;
            set => content.anchoredPosition = new Vector2(-value * range, content.anchoredPosition.y);
        }

        public void OnBeginDrag(PointerEventData eventData) => dragging = true;

        public void OnDrag(PointerEventData eventData)
        {
            content.anchoredPosition += new Vector2(eventData.delta.x, 0);
            velocity = new Vector2(eventData.delta.x / Time.deltaTime, 0);
        }

        public void OnEndDrag(PointerEventData eventData) => dragging = false;

        void LateUpdate()
        {
            if (dragging || velocity == Vector2.zero) return;
            float x = content.anchoredPosition.x + velocity.x * Time.deltaTime;
            content.anchoredPosition = new Vector2(x > 0 ? 0 : x < -range ? -range : x, content.anchoredPosition.y);
            velocity *= Mathf.Pow(decelerationRate, Time.deltaTime);
            if (Mathf.Abs(velocity.x) < 1) velocity = Vector2.zero;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() => current = this;
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 delta { get; set; }
    }

    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
