// A plain stand-in for Unity's UI, event system and events, so that the game's scripts build and run
// here. It is not Unity's code: only the members the scripts call, and ExecuteEvents for a host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) => calls.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right
        }

        public InputButton button;
        public Vector2 position;
        public int clickCount = 1;

        /// <summary>A screen-space overlay canvas has no camera.</summary>
        public Camera pressEventCamera => null;
    }

    public static class ExecuteEvents
    {
        /// <summary>
        /// Calls the T handlers of the first object, from target up through its parents, that has one,
        /// as Unity's event system does; returns that object, or null when none has.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                List<T> handlers = t.gameObject.components.OfType<T>().ToList();
                if (handlers.Count > 0)
                {
                    handlers.ForEach(call);
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                onClick.Invoke();
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition = 1f;
    }

    public static class LayoutRebuilder
    {
        /// <summary>Sizes a text's rect to its lines, as a content size fitter would; nothing else is laid out.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            var text = layoutRoot.GetComponent<TMPro.TMP_Text>();
            if (text != null)
            {
                float stretch = layoutRoot.rect.height - layoutRoot.sizeDelta.y;
                layoutRoot.sizeDelta = new Vector2(layoutRoot.sizeDelta.x, text.preferredHeight - stretch);
            }
        }
    }
}
