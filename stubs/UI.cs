// Stand-in for Unity's uGUI package, UnityEvents and the event system interfaces. It is not the
// engine: components hold their values, and a click runs a button's listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        /// <summary>Calls set up in the scene or prefab: they are copied with it, and kept by RemoveAllListeners.</summary>
        internal List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();
        internal List<UnityAction> listeners = new List<UnityAction>();

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        internal UnityEventBase CopyFor(Dictionary<object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach ((Object target, string method, object argument) call in persistent)
            {
                copy.persistent.Add((map.TryGetValue(call.target, out Object mapped) ? mapped : call.target, call.method, call.argument));
            }
            return copy;
        }

        internal void AddPersistent(Object target, string method, object argument = null)
        {
            persistent.Add((target, method, argument));
        }

        internal void Invoke()
        {
            foreach ((Object target, string method, object argument) call in persistent.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                MethodInfo info = call.target.GetType().GetMethod(call.method, argumentTypes(call.argument));
                try
                {
                    info.Invoke(call.target, call.argument == null ? null : new[] { call.argument });
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
            foreach (UnityAction listener in listeners.ToArray())
            {
                try
                {
                    listener();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }

        private static Type[] argumentTypes(object argument)
        {
            return argument == null ? Type.EmptyTypes : new[] { argument.GetType() };
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Color tint = Color.white;
        private bool raycast = true;

        public Color color
        {
            get { return tint; }
            set { tint = value; }
        }

        public bool raycastTarget
        {
            get { return raycast; }
            set { raycast = value; }
        }

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private Sprite image;
        private float fill = 1;

        public Sprite sprite
        {
            get { return image; }
            set { image = value; }
        }

        public float fillAmount
        {
            get { return fill; }
            set { fill = Math.Clamp(value, 0, 1); }
        }
    }

    public class Text : MaskableGraphic
    {
        private string content = "";

        public string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        private bool isInteractable = true;

        public bool interactable
        {
            get { return isInteractable; }
            set { isInteractable = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return clicked; }
            set { clicked = value; }
        }

        /// <summary>A click: the listeners run only on an active, interactable button.</summary>
        internal bool Press()
        {
            if (!gameObject.activeInHierarchy || !enabled || !interactable)
            {
                return false;
            }
            clicked.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        private float current;
        private float max = 1;

        public float value
        {
            get { return current; }
            // The lower bound is always 0 and setting the value raises no event, unlike Unity's
            // Slider, which has a settable minValue and fires onValueChanged.
            set { current = Math.Clamp(value, 0, max); }
        }

        public float maxValue
        {
            get { return max; }
            set
            {
                max = value;
                current = Math.Clamp(current, 0, max);
            }
        }
    }

    public class Toggle : Selectable
    {
        private bool on;

        public bool isOn
        {
            get { return on; }
            // Setting isOn raises no event here, unlike Unity's Toggle, which fires onValueChanged
            // when the value changes.
            set { on = value; }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        private Vector2 size = new Vector2(100, 100);

        public Vector2 cellSize
        {
            get { return size; }
            set { size = value; }
        }
    }

    public class Shadow : MonoBehaviour
    {
        /// <summary>
        /// Starts opaque black, unlike Unity's Shadow, whose default effect colour is black at half
        /// alpha.
        /// </summary>
        private Color color = Color.black;

        public Color effectColor
        {
            get { return color; }
            set { color = value; }
        }
    }

    public class Outline : Shadow
    {
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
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

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        internal PointerEventData()
        {
        }
    }
}
