// Stands in for the Unity engine's UI and event system, which can't be had here: the components
// hold their values, and Player.Click delivers pointer events to their handlers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public sealed class EventSystem : UIBehaviour { }
    public sealed class StandaloneInputModule : UIBehaviour { }

    public sealed class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        public EventSystem eventSystem { get; private set; }
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public sealed class Image : Graphic { }

    public sealed class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public Graphic targetGraphic { get; set; }
    }

    public sealed class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored here, so any pointer button clicks; Unity's Button reacts
            // only to the left button and also checks that it is interactable.
            if (enabled && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public sealed class InputField : Selectable
    {
        public enum ContentType { Standard, IntegerNumber }

        private string value = "";

        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }

        /// <summary>
        /// Text set here is kept to the content type and the character limit, as typed text is.
        /// </summary>
        public string text
        {
            get { return value; }
            set
            {
                // Only digits are kept here, so a leading minus sign is lost, while Unity's
                // integer content type allows one.
                var kept = contentType == ContentType.IntegerNumber ? new string(value.Where(char.IsDigit).ToArray()) : value;
                this.value = characterLimit > 0 && kept.Length > characterLimit ? kept.Substring(0, characterLimit) : kept;
                if (textComponent != null) textComponent.text = this.value;
            }
        }
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public sealed class Outline : Shadow { }

    public sealed class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; }
        public float matchWidthOrHeight { get; set; }
    }

    public sealed class GraphicRaycaster : UIBehaviour { }
}
