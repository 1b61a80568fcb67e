// A plain stand-in for TextMesh Pro, so that the game's scripts build and run here. It is not its
// code: only the members the scripts call. Nothing is drawn; a text is its string and settings.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions
    {
        Center
    }

    public enum VerticalAlignmentOptions
    {
        Top
    }

    public class TMP_FontAsset : Object { }

    public class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
        public TMP_FontAsset font;
        public bool richText = true;
        public bool enableAutoSizing;
        public bool enableWordWrapping = true;
        public HorizontalAlignmentOptions horizontalAlignment;
        public VerticalAlignmentOptions verticalAlignment;

        /// <summary>The height of its lines, at 1.2 times the font size each.</summary>
        public float preferredHeight => text.Split('\n').Length * fontSize * 1.2f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>
    /// One field at a time has the focus. While it has, the frame's typed characters go into its
    /// text, Backspace removes one, and Enter gives up the focus and invokes onSubmit with the text.
    /// </summary>
    public class TMP_InputField : MonoBehaviour, IPointerDownHandler
    {
        public class SubmitEvent : UnityEvent<string> { }

        private static TMP_InputField focused;

        public string text = "";
        public int caretPosition;
        public SubmitEvent onSubmit = new SubmitEvent();

        public bool isFocused => focused == this;

        public void ActivateInputField() => focused = this;
        public void Select() => focused = this;
        public void OnPointerDown(PointerEventData eventData) => focused = this;

        private void Update()
        {
            foreach (char c in isFocused ? Input.inputString : "")
            {
                if (c == '\n' || c == '\r')
                {
                    focused = null;
                    onSubmit.Invoke(text);
                    return;
                }
                text = c == '\b' ? text.Substring(0, System.Math.Max(0, text.Length - 1)) : text + c;
                caretPosition = text.Length;
            }
        }
    }
}
