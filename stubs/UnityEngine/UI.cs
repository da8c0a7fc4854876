// Stand-in for the Unity engine: UnityEngine.UI, UnityEngine.Events and UnityEngine.EventSystems.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveAllListeners() { listeners.Clear(); }
        /// <summary>Calls each listener; an exception is logged and the next one still runs, as in Unity.</summary>
        public void Invoke() { foreach (var l in listeners.ToArray()) Engine.Run(() => l()); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
        /// <summary>True while the start's pointer is over a UI object (a click); a tap on the world is not.</summary>
        public static bool pointerOverUI;
        public bool IsPointerOverGameObject() { return pointerOverUI; }
        /// <summary>
        /// The pointerId is ignored in this stub, so every pointer gives the same answer, unlike
        /// Unity, which checks that pointer alone.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverUI; }
        internal override void OnAdded() { current = this; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    /// <summary>
    /// Only two anchors are defined here; Unity's TextAnchor has nine, from UpperLeft to
    /// LowerRight.
    /// </summary>
    public enum TextAnchor { UpperLeft, UpperCenter }

    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;

        /// <summary>A fixed measure: each character is fontSize wide, lines wrap at the rect width, each line is fontSize * lineSpacing high.</summary>
        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 100;
                int perLine = Math.Max(1, (int)(width / fontSize));
                int lines = text.Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
                return lines * fontSize * lineSpacing;
            }
        }
    }

    public class Image : Graphic
    {
        float fill = 1f;
        public Sprite sprite { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        public void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
        /// <summary>A click reaches it only when active, enabled, interactable and no parent CanvasGroup blocks it.</summary>
        public bool Clickable
        {
            get
            {
                if (!isActiveAndEnabled || !interactable) return false;
                for (var t = transform; t != null; t = t.parent)
                {
                    var g = t.gameObject.GetComponent<CanvasGroup>();
                    if (g != null && (!g.interactable || !g.blocksRaycasts)) return false;
                }
                return true;
            }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>The start's click: does nothing unless the button can be clicked.</summary>
        public bool Click()
        {
            if (!Clickable) return false;
            onClick.Invoke();
            return true;
        }
        internal override void AfterClone() { onClick = new ButtonClickedEvent(); }
    }

    public class InputField : Selectable
    {
        string value = string.Empty;
        public string text
        {
            get { return value; }
            set
            {
                // Unlike Unity, this stub applies no character limit or content-type check to the
                // new text, and shows it through a child named Text rather than the field's
                // textComponent.
                this.value = value ?? string.Empty;
                var shown = transform.Find("Text")?.gameObject.GetComponent<Text>();
                if (shown != null) shown.text = this.value;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Shadow : Behaviour
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
    }
    public class Outline : Shadow { }

    /// <summary>Keeps the values the code sets; the stand-in places nothing.</summary>
    public abstract class LayoutGroup : Behaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    public class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childControlHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
    }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }
}
